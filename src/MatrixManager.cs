/*
 * Keeps matrix models keyed by the integer "ID" field. It also answers cascading lookups directly
 * from the raw JSON cache instead of the model list: dispenser IDs for a brand, then dispenser
 * colour IDs for a brand and dispenser, then soap IDs for all three. Each lookup scans every cache
 * key and returns distinct values in the order they are first found.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class MatrixManager : AModelManager {
	
	private List<MatrixModel> matrix;

	public MatrixManager()
	{
		cacheFilename = "Matrix.cache";
		matrix = new List<MatrixModel>();
	}

	public override string GetKey()
	{
		return "ID";
	}

	public override string GetManagerName ()
	{
		return "Matrix Manager";
	}
	
	public override string GetModelField ()
	{
		return "Matrix";
	}

	public ReadOnlyCollection<MatrixModel> Matrix 
	{
		get{ return matrix.AsReadOnly();}
	}	

	public override void ClearModels()
	{
		matrix.Clear();
	}	

	//System
	public List<float> GetSystemsForBrand(BrandModel brand)
	{
		List<float> uniqueList = new List<float>();
		
		// Here the brand is compared by parsing the field's text as an int, which throws for
		// non-numeric text. The other lookups compare the numeric n value directly.
		foreach(var key in cache.keys)
		{
			JSONObject item = cache.GetField(key);
			JSONObject brandField = item.GetField("BrandID");
			
			if(int.Parse(brandField.ToStringPlain()) == brand.brandID)
			{
				// The field's numeric value n is a float, so IDs come back as floats. Contains
				// keeps each value once, so rows with dispensers 2, 5, 2 give [2, 5].
				float toReturn = item.GetField("DispenserID").n;
				if(!uniqueList.Contains(toReturn))
					uniqueList.Add(toReturn);
			}
		}
		return uniqueList;
	}
	
	//Colors
	public List<float> GetColorsForBrandAndSystem (int brandId, int dispenserId)
	{
		List<float> uniqueList = new List<float>();
		
		foreach(var key in cache.keys)
		{
			JSONObject item = cache.GetField(key);
			JSONObject brandField = item.GetField("BrandID");
			JSONObject systemField = item.GetField("DispenserID");
			
			// The int arguments are widened to float for this comparison.
			if(brandField.n == brandId && systemField.n == dispenserId)
			{
				float toReturn = item.GetField("DispenserColorID").n;
				if(!uniqueList.Contains(toReturn))
					uniqueList.Add(toReturn);
			}
		}
		return uniqueList;
	}
	
	//Soap
	public List<float> GetSoapColorsForBrandSystemAndColor (int brandId, int dispenserId, int colorId)
	{
		List<float> uniqueList = new List<float>();
		
		foreach(var key in cache.keys)
		{
			JSONObject item = cache.GetField(key);
			JSONObject brandField = item.GetField("BrandID");
			JSONObject systemField = item.GetField("DispenserID");
			JSONObject colorField = item.GetField("DispenserColorID");
			
			// All three fields must match before an entry's "SoapID" is collected.
			if(brandField.n == brandId && systemField.n == dispenserId && colorField.n == colorId)
			{
				float toReturn = item.GetField("SoapID").n;
				if(!uniqueList.Contains(toReturn))
					uniqueList.Add(toReturn);
			}
		}
		return uniqueList;
	}

	public override void ModelUpdateOrAdd (JSONObject entry)
	{
		JSONObject field = entry.GetField(GetKey()); 
		// int.Parse throws if the "ID" text is not an integer. A matching model is removed before
		// the new one is appended, so each ID appears once.
		int key = int.Parse( field.ToStringPlain() );
		MatrixModel found = null;
		
		foreach(MatrixModel model in matrix)
		{
			if(model.matrixID == key)
			{
				found = model;
				break;
			}
			
		}
		
		//Remove entry if found
		if( found != null )
		{
			matrix.Remove( found );
		}
		
		InitModelFromCache( entry );
	}
	
	public override void InitModelFromCache (JSONObject cachedModel)
	{
		MatrixModel model = new MatrixModel( cachedModel );
		matrix.Add( model );
	}
	
	public override void Clean (JSONObject localEntry)
	{
	}
}// end MatrixManager
