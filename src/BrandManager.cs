/*
 * Keeps the in-memory list of brand models for the sync pipeline, built from JSON entries whose
 * primary key is "ID". During a pull, each buffered server entry with a non-empty LogoURL has its
 * logo downloaded to a local file named from its ID and the URL's file name. Only once that file
 * exists is the entry turned into a model, merged into the JSON cache and the cache saved. Lookups
 * by name or ID scan a read-only view of the list. The constructor sets
 * deferProcessingSpecialCase, which makes CacheManager diff and pull brands only after recent
 * shares are downloaded.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System;
using System.Collections;

public class BrandManager : AModelManager
{
	/// <summary>
	/// Models built from cache or pulled entries; outside code sees them only through the read-only
	/// Brands view.
	/// </summary>
	private List<BrandModel> brands;

	public BrandManager ()
	{
		// With this flag set, CacheManager.UpdateCache diffs and pulls this manager in its second
		// pass, after DownloadRecentShares.
		deferProcessingSpecialCase = true;
		cacheFilename = "Brands.cache";
		brands = new List<BrandModel>();
	}

	public override string GetManagerName()
	{
		return "Brand Manager";
	}

	public override string GetKey()
	{
		// Primary key field. ModelUpdateOrAdd parses it as an int, GetBrandLogoLocalFilename
		// prefixes logo file names with it, and DiffCaches reads it from each local entry.
		return "ID";
	}

	public override string GetModelField()
	{
		// Name of the field inside the server response's "d" object that GetMainSync passes to
		// InitServerCache for this manager.
		return "Brands";
	}

	/// <summary>
	/// AsReadOnly wraps the list, so callers see later changes but cannot add or remove models.
	/// </summary>
	public ReadOnlyCollection<BrandModel> Brands { get { return brands.AsReadOnly (); } }

	/// <summary>
	/// Appends one model per cache entry without checking for models already in the list; recreates
	/// the list first if it is null.
	/// </summary>
	private void InitListFromCache()
	{
		if (this.brands == null) {
			this.brands = new List<BrandModel>();
		}

		foreach (JSONObject j in cache.list) {
			BrandModel brand = new BrandModel(j);
			brands.Add(brand);
		}
	}

	public List<string> GetAllBrands()
	{
		// Returns the field names of the cache JSON object, not brand names.
		return cache.keys;
	}

	public BrandModel GetBrand(string brandName)
	{
		// First brand whose name matches exactly, or null when none does.
		return Brands.FirstOrDefault(x => x.name == brandName);
	}

	public BrandModel GetBrand( int brandID)
	{
		return Brands.FirstOrDefault(x => x.brandID == brandID);
	}

	public override void ClearModels()
	{
		brands.Clear ();
	}

	/// <summary>
	/// Logos are downloaded one entry at a time, because each download is awaited before the next
	/// entry. An entry is only applied to the model and the cache once its logo file exists, and
	/// the cache is saved after every applied entry.
	/// </summary>
	public override IEnumerator PullData()
	{
		if(pullBuffer.Count <= 0)
			yield break; //return out of coroutine
		
		foreach(JSONObject pullEntry in pullBuffer.list)
		{
			if(pullEntry.GetField("LogoURL") != null && !string.IsNullOrEmpty(pullEntry.GetField("LogoURL").ToStringPlain()))
			{
				//IMAGE DOWNLOAD HERE
				string path = GetBrandLogoPath (pullEntry);
				string url = pullEntry.GetField("LogoURL").str;
				// LoadImageToFile writes a PNG only when the request succeeded with a texture, and
				// reports no result back.
				yield return StartCoroutine(CacheManager.Instance.LoadImageToFile(url, path));

				//IF the file doesnt exist the file was not downloaded
				if(!File.Exists(path))
				{
					// The file check is the only success signal available here; the entry is
					// neither modelled nor cached.
					Debug.LogError("Download Failed, brand logo image not created for: " + url + " " + path);
				}
				else
				{
					// The model is replaced first, then the cache entry, then the cache is written
					// to disk.
					ModelUpdateOrAdd(pullEntry);
					CacheUpdateOrAdd(pullEntry, this.cache);
					SaveCache();
				}
			}
			else
			{
				Debug.LogWarning("Invalid Entry, ignoring: " + pullEntry.ToString());
			}
		}

		// Cleared even for entries that failed or were skipped, so they come back only if a later
		// diff adds them again.
		pullBuffer.Clear();
	}

    /// <summary>
    /// A non-numeric ID makes int.Parse throw. Example: an entry with ID "7" removes the existing
    /// brand 7, then adds a model built from the new entry.
    /// </summary>
    public override void ModelUpdateOrAdd(JSONObject entry)
    {
        JSONObject key = entry.GetField(this.GetKey());
        int id = int.Parse(key.ToStringPlain());

        BrandModel brandInList = this.GetBrand(id);
       	 
       	if(brandInList != null)
       		this.brands.Remove(brandInList);
       	 
       	 this.InitModelFromCache(entry);
    }

    /// <summary>
    /// Entries from the default cache skip the logo check; a missing logo file is only logged, and
    /// the model is still added.
    /// </summary>
    public override void InitModelFromCache(JSONObject cachedModel)
    {
        BrandModel brand = new BrandModel(cachedModel);

			if(!brand.fromDefaultCache && !File.Exists(GetBrandLogoPath(brand)))
			{
				Debug.LogError("cached model file dne: " + GetBrandLogoPath(brand));
			}
		
        brands.Add(brand);
    }

    /// <summary>
    /// Returns whatever Verify reports for a model built from the JSON.
    /// </summary>
    private bool ValidatePulledEntry(JSONObject json)
    {
    	bool valid = true;
        BrandModel brand = new BrandModel(json);
        
        if(brand != null)
        {
        	valid = brand.Verify();
        }
        
        return valid;
    }

	/// <summary>
	/// Accepts only entries with a non-empty "Name" string; the group argument plays no part in the
	/// check.
	/// </summary>
	public override bool ValidateJSONEntry(JSONObject entry, JSONObject group)
	{
		if(string.IsNullOrEmpty(entry.GetField("Name").str))
		{
			return false;
		}
			
		return true;
	}

	/// <summary>
	/// Logs and returns null for an unknown ID; otherwise LoadPNG returns a 2x2 texture if the file
	/// cannot be read.
	/// </summary>
	public Texture2D LoadBrandLogo(int brandID)
	{
		BrandModel brand = GetBrand(brandID);
		if(brand == null)
		{
			Debug.LogError("brand ID " + brandID + " not found!");
			return null;
		}

		return CacheManager.Instance.LoadPNG(GetBasePath() + brand.filename);
	}

	public string GetBrandLogoPath(BrandModel bm)
	{
		// Returns null for a null model or an empty filename.
		if(bm != null && !string.IsNullOrEmpty(bm.filename))
		{
			return GetBasePath() + bm.filename;
		}
		return null;
	}

	public string GetBrandLogoPath(JSONObject jo)
	{
		// Requires a LogoURL field; the file name part comes from GetBrandLogoLocalFilename.
		if(jo != null && jo.GetField("LogoURL") != null)
		{
			return GetBasePath() + GetBrandLogoLocalFilename(jo);
		}
		return null;
	}

	/// <summary>
	/// Example: ID 12 with LogoURL ".../logos/logo.png" gives "12_logo.png". The outer GetFileName
	/// drops any directory part the combined string still holds.
	/// </summary>
	public string GetBrandLogoLocalFilename(JSONObject jo)
	{
		if(jo != null && jo.GetField(GetKey()) != null && !string.IsNullOrEmpty(jo.GetField("LogoURL").ToStringPlain()))
		{
			return Path.GetFileName(jo.GetField(GetKey()).ToStringPlain() + "_" + Path.GetFileName(jo.GetField("LogoURL").ToStringPlain()));
		}
		return null;
	}

	/// <summary>
	/// Removes only the in-memory model whose ID matches the entry's ID value; the cache JSON is
	/// left as it is.
	/// </summary>
	public override void Clean(JSONObject localEntry)
	{
		int ID = Convert.ToInt32(GetIDValue(localEntry));
		BrandModel brand = brands.Find(x => x.brandID == ID);
		if(brand != null)
		{
			brands.Remove(brand);
		}
	}
}
