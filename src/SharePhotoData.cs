/*
 * Carries the choices for a shared photo. One constructor takes display strings for the dispenser,
 * colours, pattern and formula. The other takes brand and system names and numeric IDs for colour,
 * combo and soap. String fields start empty, so the fields a constructor does not set stay empty,
 * not null.
 */
using UnityEngine;

public class SharePhotoData
{
    public int brandId;
    public int systemId;
    public int colorId;
    public int colorComboId;
    public int soapId;
    public int comboIndex; 

    public string brandName = string.Empty;
    public string dispenserName = string.Empty;
    public string fasciaColor = string.Empty;
    public string cabColor = string.Empty;
    public string pattern = string.Empty;
    public string formula = string.Empty;

    /// <summary>
    /// The IDs and comboIndex keep their default of 0 with this constructor.
    /// </summary>
    public SharePhotoData(string dispenserName, string fasciaColor, string cabColor, string pattern, string formula)
    {
        this.dispenserName = dispenserName; 
        this.fasciaColor = fasciaColor; 
        this.cabColor = cabColor; 
        this.pattern = pattern;
        this.formula = formula; 
    }

    /// <summary>
    /// fasciaColor, cabColor, pattern and formula stay empty with this constructor, and comboIndex
    /// stays 0.
    /// </summary>
    public SharePhotoData(string brandName, int brandId, string dispenserName, int systemId, int colorId, int colorComboId, int soapId)
    {
        this.brandName = brandName; 
        this.brandId = brandId;
        this.dispenserName = dispenserName;
        this.systemId = systemId;
        this.colorId = colorId;
        this.colorComboId = colorComboId;
        this.soapId = soapId; 
    }
}
