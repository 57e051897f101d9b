/*
 * Manages logo decal models whose images are stored as files under the manager's base path.
 * PullData walks the pull buffer and downloads each valid entry's "Image" URL to a local file
 * named "<ID>_<image file name>". Only when that file exists does it update the model list, the
 * JSON cache and the saved cache file, and the buffer is cleared at the end. LoadLogoDecalImage
 * reads a decal's PNG once and keeps the texture on the model until UnloadAssets destroys it.
 * Models are matched by the integer "ID" field.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class LogoDecalManager : AModelManager {

	private List<LogoDecalModel> logoDecals;

	public LogoDecalManager() 
	{
		cacheFilename = "LogoDecal.cache";
		logoDecals = new List<LogoDecalModel>();
	}

	public override string GetKey()
	{
		return "ID";
	}

	public override string GetManagerName ()
	{
		return "LogoDecal Manager";
	}
	
	public override string GetModelField ()
	{
		return "LogoDecals";
	}

	public ReadOnlyCollection<LogoDecalModel> LogoDecals {
		get {
			return logoDecals.AsReadOnly();
		}
	}

	public override void ClearModels()
	{
		logoDecals.Clear();
	}

	// Moves cache entries into new list entries
	private void InitListFromCache()
	{
		// Recreates the list if it is null, then appends one model per cache.list entry without
		// clearing the list or checking for existing IDs.
		if (logoDecals == null)
			logoDecals = new List<LogoDecalModel> ();
		foreach (JSONObject cachedModel in cache.list) {
			LogoDecalModel decal = new LogoDecalModel(cachedModel);
			logoDecals.Add (decal);
		}
	}
	
	public LogoDecalModel GetLogoDecal( int logoDecalID )
	{
		foreach( LogoDecalModel decal in LogoDecals )
		{
			if( decal.logoDecalID == logoDecalID )
				return decal;
		}
		return null;
	}

	public override IEnumerator PullData()
	{
		// Returns at once when nothing is buffered and leaves the buffer untouched.
		if( pullBuffer.Count <= 0 )
			yield break;
	
		foreach(JSONObject pullEntry in pullBuffer.list)
		{
			// A non-empty "ID" is required because it forms part of the local filename and the
			// model key. Entries that fail this check are only logged.
			if(pullEntry.GetField("ID") != null && !string.IsNullOrEmpty(pullEntry.GetField("ID").ToStringPlain())) //Validate data.
			{

				//Download image
				string path = GetLogoDecalPath( pullEntry );
				string url = pullEntry.GetField("Image").str;
				// Waits for the download coroutine to finish before checking for the file, so
				// entries are fetched one after another.
				yield return StartCoroutine( CacheManager.Instance.LoadImageToFile( url, path ) );

				// A missing file skips the entry and leaves the model and cache unchanged. The
				// entry is still removed when the whole buffer is cleared.
				if(!File.Exists(path))
				{
					Debug.LogError("Download Failed, object not created for: " + url + " " + path);
					continue;
				}
				ModelUpdateOrAdd( pullEntry );
				CacheUpdateOrAdd( pullEntry, cache );
				SaveCache();
			}
			else
			{
				Debug.LogWarning("Invalid Entry, ignoring: " + pullEntry.ToString() );
			}
		}

		pullBuffer.Clear();
	}

	public override void ModelUpdateOrAdd (JSONObject entry)
	{
		JSONObject field = entry.GetField(GetKey()); 
		int key = int.Parse( field.ToStringPlain() );
		LogoDecalModel found = null;

		foreach(LogoDecalModel model in logoDecals)
		{
			if(model.logoDecalID == key)
			{
				found = model;
				break;
			}

		}

		//Remove entry if found
		if( found != null )
		{
			logoDecals.Remove( found );
		}

		InitModelFromCache( entry );
	}
	
	public override void InitModelFromCache (JSONObject cachedModel)
	{
		LogoDecalModel model = new LogoDecalModel(cachedModel);
		// Models from the default cache skip the file check. For all other models a missing image
		// is only logged, and the model is added anyway.
		if(!model.fromDefaultCache && !File.Exists(GetLogoDecalPath(model)))
		{
			Debug.LogError("cached model file dne: " + GetLogoDecalPath(model));
		}
		logoDecals.Add( model );
	}

	public override bool ValidateJSONEntry(JSONObject entry, JSONObject group)
	{	
		// Only "Name" is checked, so an entry that has a name but no image still passes.
		if(string.IsNullOrEmpty(entry.GetField("Name").str))
		{
			return false;
		}
		return true;
	}

	public Texture2D LoadLogoDecalImage( int logoDecalID )
	{
		LogoDecalModel decal = GetLogoDecal( logoDecalID );
		if( decal == null )
		{
			Debug.LogError( "logoDecal ID " + logoDecalID + " not found!" );
			return null;
		}
		Texture2D tex;
	
		// The texture is stored on the model, so later calls for the same ID return the same
		// Texture2D without reading the file again.
		if( decal.loadedDecal == null )
		{
			tex = CacheManager.Instance.LoadPNG( GetBasePath() + decal.filename );
			decal.loadedDecal = tex;
		}
		else
		{
			tex = decal.loadedDecal;
		}
		
		return tex;
	}

	public string GetLogoDecalPath(LogoDecalModel decal)
	{
		if(decal!=null && !string.IsNullOrEmpty(decal.filename))
		{
			return GetBasePath() + decal.filename;
		}
		return null;
	}

	public string GetLogoDecalPath(JSONObject jo)
	{
		if(jo!=null && jo.GetField("Image")!=null)
		{
			return GetBasePath() + GetLogoDecalLocalFilename(jo);
		}
		return null;
	}

	public string GetLogoDecalLocalFilename(JSONObject jo)
	{
		if(jo!=null && jo.GetField(GetKey())!=null && !string.IsNullOrEmpty(jo.GetField("Image").ToStringPlain()))
		{
			// For ID 7 and Image "images/logo.png" this gives "7_logo.png".
			return jo.GetField(GetKey()).ToStringPlain() + "_" + Path.GetFileName(jo.GetField("Image").ToStringPlain());
		}
		return null;
	}

	public void UnloadAssets()
	{
		foreach( LogoDecalModel decal in LogoDecals )
		{
			//Destroy
			if( decal.loadedDecal != null )
			{
				// Destroy frees the texture, and clearing the reference lets LoadLogoDecalImage
				// load it again on the next request.
				UnityEngine.Object.Destroy( decal.loadedDecal);
				decal.loadedDecal = null;
			}
		}
	}
	
	public override void Clean (JSONObject localEntry)
	{
	}

}// end LogoDecalManager
