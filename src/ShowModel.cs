/*
 * Holds the list of brands, built either from downloaded JSON or from the cached Brands.json file;
 * each element of the top-level JSON array becomes one BrandModel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShowModel : CacheableModel {
    public  List<BrandModel>    aBrands    = new List<BrandModel>();

    // initialize from saved file
    public ShowModel() {}
    // initialize from downloaded json
    public ShowModel(JSONObject json) {ModelFromJson(json);}
    
    static string kBrandsFilename = "Brands.json";
    
    public void ModelFromJson(JSONObject json){
        List<JSONObject> brandsJSONList = json.list;
        // The list is cleared first, so re-reading replaces the brands instead of appending to
        // them.
        aBrands.Clear();
        foreach (var brandJSON in brandsJSONList){
            aBrands.Add(new BrandModel(brandJSON));
        }
    }

    public void Read() {
        // read file, re-initialize
        this.filename = kBrandsFilename;    
        string s = UnCache();
        // Doubled quote marks in the cached text are collapsed to single ones before parsing.
        s = s.Replace("\"\"", "\"");
        var json = new JSONObject(s, -2, false, false);
        ModelFromJson(json);
    }
}
