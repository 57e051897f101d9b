/*
 * Base for cached records built from JSON. It reads the shared last-modified time, default-cache
 * flag, region and sent-to-server flag, and each subclass parses its own fields and names its
 * timestamp key through kLastModified. Subclasses override Verify to check their own consistency;
 * the base version accepts every record.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class AModel {

	/// <summary>
	/// Key of the timestamp field. The JSON constructor reads it through a virtual call before the
	/// subclass constructor body runs, so overrides must return a constant and not depend on
	/// subclass fields.
	/// </summary>
	public abstract string kLastModified { get; }
	public const string kRegionGlobal = "Global";
	public const string kRegionCanada = "Canada";
	public const string kRegionUS = "United States";

	public DateTime lastModified;
	public const string kFromDefaultCache = "DefaultEntry";
	public bool fromDefaultCache;
	public const string kRegion = "Region";
	public string region;
	public const string kSentToServer = "SentToServer";
	public bool sentToServer;

	public AModel() {
		this.region = kRegionGlobal;
	}

	public AModel( JSONObject json ) {
		if ( json.GetField( kLastModified ) != null ) {
			if ( !DateTime.TryParse(json.GetField( kLastModified ).ToStringPlain(), out lastModified ) ) {
				Debug.LogError("Error parsing date: " + json.GetField( kLastModified ).ToStringPlain());
				// A missing or unparseable timestamp falls back to 1 January 1753, so such records
				// sort as older than any parsed date.
				lastModified = new DateTime(1753,1,1);				
			}	
		}
		else {
			lastModified = new DateTime(1753,1,1);
		}
		if ( json.GetField( kFromDefaultCache ) != null ) {
			fromDefaultCache = json.GetField( kFromDefaultCache ).b;
		}
		else {
			fromDefaultCache = false;
		}
		if ( json.GetField( kRegion ) != null ) {
			// Any region text other than the two named ones, including an empty value, becomes
			// Global.
			switch ( json.GetField( kRegion ).ToStringPlain() ) {
				case kRegionCanada: {
					this.region = kRegionCanada;
					break;
				}
				case kRegionUS: {
					this.region = kRegionUS;
					break;
				}
				case kRegionGlobal:
				default: {
					this.region = kRegionGlobal;
					break;
				}
			}
		}
		else {
			this.region = kRegionGlobal;
		}
		// Reset first, so the flag stays false when the field is absent.
		sentToServer = false;
		if ( json.GetField( kSentToServer ) != null ) {
			sentToServer = json.GetField( kSentToServer ).b;
		}
	}

	/// <summary>
	/// Builds a new list on each call, in the order Global, Canada, United States.
	/// </summary>
	public static List<string> GetRegionOptions() {
		List<string> regionList = new List<string>();
		regionList.Add( AModel.kRegionGlobal );
		regionList.Add( AModel.kRegionCanada );
		regionList.Add( AModel.kRegionUS );
		return regionList;
	}

	public virtual bool Verify() {
		return true;
	}
}
