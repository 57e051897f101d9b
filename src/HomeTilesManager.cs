/*
 * Holds home tile models keyed by image URL. ModelUpdateOrAdd compares the plain text of the
 * entry's "HomeTileUrl" field with each model's imageUrl, removes the first match and appends a
 * model built from the entry, so each call replaces at most one tile.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class HomeTilesManager : AModelManager {
	
	private List<HomeTileModel> homeTiles;

	public HomeTilesManager()
	{
		cacheFilename = "HomeTiles.cache";
		homeTiles = new List<HomeTileModel>();
	}

	public override string GetKey()
	{
		return "HomeTileUrl";
	}

	public override string GetManagerName ()
	{
		return "HomeTile Manager";
	}
	
	public override string GetModelField ()
	{
		return "HomeTiles";
	}

	public ReadOnlyCollection<HomeTileModel> HomeTiles 
	{
		get{ return homeTiles.AsReadOnly();}
	}	

	public override void ClearModels()
	{
		homeTiles.Clear();
	}
	
	public override void ModelUpdateOrAdd (JSONObject entry)
	{
		JSONObject field = entry.GetField(GetKey()); 
		// Keys are compared as exact strings, so URLs that differ only in case or a trailing slash
		// count as different tiles.
		string key = field.ToStringPlain();
		HomeTileModel found = null;
		
		foreach( HomeTileModel model in homeTiles )
		{
			if(model.imageUrl == key)
			{
				found = model;
				break;
			}
			
		}
		
		//Remove entry if found
		if( found != null )
		{
			homeTiles.Remove( found );
		}
		
		// Routing through InitModelFromCache means pulled entries and cached entries produce
		// models in the same way.
		InitModelFromCache( entry );
	}
	
	public override void InitModelFromCache (JSONObject cachedModel)
	{
		HomeTileModel model = new HomeTileModel( cachedModel );
		homeTiles.Add( model );
	}
	
	public override void Clean (JSONObject localEntry)
	{
		// Not used for HomeTiles.
	}
}
