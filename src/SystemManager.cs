/*
 * Holds system models loaded from the Systems cache, keyed by the ID field, and exposes them
 * read-only. ModelUpdateOrAdd replaces a system by ID, GetSystem by int returns null when nothing
 * matches, and Clean removes the system that matches a local entry's ID.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;

public class SystemManager : AModelManager {
    
    private List<SystemModel> systems;

    public SystemManager() : base() {
        cacheFilename = "Systems.cache";
        systems = new List<SystemModel>();
    }

    public override string GetKey() {
        return "ID";
    }

    public override string GetManagerName() {
        return "System Manager";
    }

    public override string GetModelField() {
        return "Systems";
    }

    public SystemModel GetSystem( string systemId ) {
        Debug.LogWarning("DEPRICATED: use AssetManager to retrieve systems.");
        // Builds a new model from the raw cache field on every call instead of returning the
        // instance held in the list.
        return new SystemModel(cache.GetField(systemId));
    }

    /// <summary>
    /// Linear search; if IDs repeat, the first match wins.
    /// </summary>
    public SystemModel GetSystem( int systemID ) {
        foreach(SystemModel system in Systems) {
            if (system.systemID == systemID) {
                return system;
            }
        }
        return null;
    }

    public ReadOnlyCollection<SystemModel> Systems
    {
        get {return systems.AsReadOnly();}
    }

    // AModelManager

    public override void ClearModels() {
        systems.Clear();
    }

    public override void ModelUpdateOrAdd( JSONObject entry ) {
        JSONObject key = entry.GetField( GetKey() );
        // int.Parse throws on a missing or non-integer ID before the list is changed.
        int ID = int.Parse( key.ToStringPlain() );
        SystemModel toRemoveModel = null;
        foreach ( SystemModel system in systems ) {
            if ( system.systemID == ID ) {
                toRemoveModel = system;
                break;
            }
        }
        if ( toRemoveModel != null ) {
            systems.Remove( toRemoveModel );
        }
        InitModelFromCache( entry );
    }

    public override void InitModelFromCache( JSONObject cachedModel ) {
        SystemModel system = new SystemModel( cachedModel );
        systems.Add( system );
    }

    public override void Clean( JSONObject localEntry ) {
        // Convert.ToInt32 throws if the ID value cannot be converted. Only the first matching
        // system is removed from the in-memory list, and nothing is removed when there is no
        // match.
        int ID = Convert.ToInt32( GetIDValue( localEntry ) );
        SystemModel sys = systems.Find( x => x.systemID == ID );
        if ( sys != null ) {
            systems.Remove( sys );
        }
    }
}
