/*
 * Keeps the in-memory list of color models, built from JSON entries with an integer "ID" key,
 * saved under Colors.cache and read from the "Colors" field of the main sync response. It leaves
 * deferProcessingSpecialCase at the base class value and adds models without any file check.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System;


public class ColorManager : AModelManager
{
	private List<ColorModel> colors;


	public ColorManager ()
	{
		cacheFilename = "Colors.cache";
		colors = new List<ColorModel>();
	}

	public override string GetManagerName()
	{
		return "Color Manager";
	}
	
	public override string GetKey()
	{
		return "ID";
	}
	
	public override string GetModelField()
	{
		return "Colors";
	}
	
	public ColorModel GetColor(int colorID)
	{
		// First color with the given ID, or null when none matches.
		return Colors.FirstOrDefault(x => x.colorID == colorID);
	}

	public override void ClearModels()
	{
		colors.Clear ();
	}

	public ReadOnlyCollection<ColorModel> Colors { get { return colors.AsReadOnly (); } }

    /// <summary>
    /// int.Parse throws on a non-numeric ID; an existing color with that ID is removed before the
    /// new model is added.
    /// </summary>
    public override void ModelUpdateOrAdd(JSONObject entry)
    {
        JSONObject key = entry.GetField(this.GetKey());
        int id = int.Parse(key.ToStringPlain());

        ColorModel colorInList = this.GetColor(id);
       	 
       	if(colorInList != null)
       		this.colors.Remove(colorInList);
       	 
       	 this.InitModelFromCache(entry);
    }

    public override void InitModelFromCache(JSONObject cachedModel)
    {
        ColorModel color = new ColorModel(cachedModel);

        colors.Add(color);
    }
    
   	/// <summary>
   	/// Removes only the in-memory model whose ID matches the entry's ID value; the cache JSON is
   	/// untouched.
   	/// </summary>
   	public override void Clean(JSONObject localEntry)
	{
		int ID = Convert.ToInt32(GetIDValue(localEntry));
		ColorModel colorModel = colors.Find(x => x.colorID == ID);
		if(colorModel != null)
		{
			colors.Remove(colorModel);
		}
	}
}
