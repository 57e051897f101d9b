/*
 * Holds soap models loaded from the Soaps cache, keyed by the ID field, and exposes them
 * read-only. ModelUpdateOrAdd replaces a soap by ID, and GetSoap by int scans the list and returns
 * null when nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class SoapManager : AModelManager {

    private List<SoapModel> soaps;

    public SoapManager() : base() {
        cacheFilename = "Soaps.cache";
        soaps = new List<SoapModel>();
    }

    public override string GetKey() {
        return "ID";
    }

    public override string GetManagerName() {
        return "Soap Manager";
    }

    public override string GetModelField() {
        return "Soaps";
    }

    /// <summary>
    /// Builds a new model from the raw cache field on every call instead of returning the instance
    /// held in the list.
    /// </summary>
    public SoapModel GetSoap( string soapId ) {
        Debug.LogWarning( "DEPRICATED: use AssetManager to retrieve soaps." );
        return new SoapModel( cache.GetField( soapId ) );
    }

    /// <summary>
    /// Linear search; if IDs repeat, the first match wins.
    /// </summary>
    public SoapModel GetSoap( int soapID ) {
        foreach(SoapModel soap in Soaps) {
            if (soap.soapID == soapID) {
                return soap;
            }
        }
        return null;
    }

    public ReadOnlyCollection<SoapModel> Soaps
    {
        get {return soaps.AsReadOnly();}
    }

    // AModelManager

    public override void ClearModels() {
        soaps.Clear();
    }

    public override void ModelUpdateOrAdd( JSONObject entry ) {
        JSONObject key = entry.GetField( GetKey() );
        // int.Parse throws on a missing or non-integer ID before the list is changed.
        int ID = int.Parse( key.ToStringPlain() );
        SoapModel toRemoveModel = null;
        foreach ( SoapModel soap in soaps ) {
            if ( soap.soapID == ID ) {
                toRemoveModel = soap;
                break;
            }
        }
        if ( toRemoveModel != null ) {            
            soaps.Remove( toRemoveModel );
        }
        InitModelFromCache( entry );
    }

    public override void InitModelFromCache( JSONObject cachedModel ) {
        SoapModel soap = new SoapModel( cachedModel );
        soaps.Add( soap );
    }

    public override void Clean( JSONObject localEntry ) {
    }
}
