/*
 * Parses a brand record with its lists of linked color, soap, system and custom PDF IDs, and
 * resolves the local logo filename through the brand manager. Verify then checks the logo file and
 * looks up every linked ID in the matching CacheManager manager, running each linked model's own
 * Verify.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class BrandModel : AModel {

	public const string kBrandID = "ID";
	public const string kName = "Name";
	public const string kLogoUrl = "LogoURL";
	public const string kDetail = "Detail";
	public const string kColorIDs = "ColorIDs";
	public const string kSoapIDs = "SoapIDs";
	public const string kSystemIDs = "SystemIDs";
	public const string kCustomPdfIDs = "CustomPdfIDs";

	public int brandID;
	public string name;
	public string logoUrl;
	public string detail;
	public List<int> colorIDs;
	public List<int> soapIDs;
	public List<int> systemIDs;
	public List<int> customPdfIDs;

	public string filename;

	public BrandModel( JSONObject json ) : base( json ) {
		// ID, name, logo URL and detail are required; a missing field throws when ToStringPlain is
		// called on null, and non-integer ID text makes int.Parse throw.
		brandID 		= int.Parse( json.GetField( kBrandID ).ToStringPlain() );
		name 			= json.GetField( kName ).ToStringPlain();	
		logoUrl 		= json.GetField( kLogoUrl ).ToStringPlain();
		detail 			= json.GetField( kDetail ).ToStringPlain();
		this.colorIDs 	= JsonIntArrayToList( json, kColorIDs );
		this.soapIDs	= JsonIntArrayToList( json, kSoapIDs );
		this.systemIDs 	= JsonIntArrayToList( json, kSystemIDs );
		this.customPdfIDs 	= JsonIntArrayToList( json, kCustomPdfIDs );
		this.filename = CacheManager.Instance.BrandManager.GetBrandLogoLocalFilename( json );
	}

	public override string kLastModified {
		get {
			return "LastModified";
		}
	}

	/// <summary>
	/// Returns an empty list when the field is absent or not an array, so the ID lists are never
	/// null. Non-numeric entries are logged and skipped, and numbers are truncated by the int cast,
	/// so 3.7 becomes 3.
	/// </summary>
	private List<int> JsonIntArrayToList( JSONObject json, string listFieldKey ) {
		List<int> aList = new List<int>();
		if ( json.GetField( listFieldKey ) != null && json.GetField( listFieldKey ).IsArray ) {
			foreach ( JSONObject jobj in json.GetField( listFieldKey ).list ) {
				if ( jobj.IsNumber ) {
					aList.Add( (int)jobj.n );
				}
				else {
					Debug.LogError( "Invalid " + listFieldKey + " entry: " + jobj.ToString() );		
				}
			}
		}
		return aList;
	}

	/// <summary>
	/// Keeps checking after the first failure so every problem is logged, then returns false if any
	/// check failed.
	/// </summary>
	public override bool Verify() {
		bool retVal = true;
		// Records seeded from the default cache skip the logo file check, but their linked IDs are
		// still checked.
		if ( !this.fromDefaultCache && !File.Exists( CacheManager.Instance.BrandManager.GetBrandLogoPath( this ) ) ) {
			Debug.LogWarning( "Brand " + this.brandID + " " + this.name + " Verify: Missing logo");
			retVal = false;
		}
		foreach ( int colorID in colorIDs ) {
			ColorModel color = CacheManager.Instance.ColorManager.GetColor( colorID );
			if ( color == null || !color.Verify() ) {
				Debug.LogWarning( "Brand " + this.brandID + " " + this.name + " invalid colorID: " + colorID );
				retVal = false;
			}
		}

		foreach ( int soapID in soapIDs ) {
			SoapModel soap = CacheManager.Instance.SoapManager.GetSoap( soapID );
			if ( soap == null || !soap.Verify() ) {
				Debug.LogWarning( "Brand " + this.brandID + " " + this.name + " invalid soapID: " + soapID );
				retVal = false;
			}
		}

		foreach ( int systemID in systemIDs ) {
			SystemModel system = CacheManager.Instance.SystemManager.GetSystem( systemID );
			if ( system == null || !system.Verify() ) {
				Debug.LogWarning( "Brand " + this.brandID + " " + this.name + " invalid systemID: " + systemID );
				retVal = false;
			}
		}

		foreach ( int pdfID in customPdfIDs ) {
			// Looks up by ID only, passing null for the URL.
			PDFModel pdf = CacheManager.Instance.PDFManager.GetModelByUrlOrID( null, pdfID );
			if ( pdf == null || !pdf.Verify() ) {
				Debug.LogWarning( "Brand " + this.brandID + " " + this.name + " invalid pdfID: " + pdfID );
				retVal = false;
			}
		}
		
		return retVal;
	}
}
