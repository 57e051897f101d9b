/*
 * Parses one soap entry (ID, color, image URL) from JSON and counts it valid only with a
 * non-negative ID and a non-empty color and image URL.
 */
using UnityEngine;

#region SoapModel
public class SoapModel : AModel
{
    const string kSoapID = "ID";
    const string kColor = "Color";
    const string kImage = "Image";

    public int soapID;
    public string color;
    public string imageUrl;

    public SoapModel(JSONObject json) : base(json)
    {
        // int.Parse throws FormatException when the ID text is not an integer.
        soapID = int.Parse(json.GetField(kSoapID).ToStringPlain());
        color = json.GetField(kColor).ToStringPlain();
        imageUrl = json.GetField(kImage).ToStringPlain();
    }

    public override string kLastModified
    {
        get { return "LastModified"; }
    }

    #region implemented abstract members of AModel
    public override bool Verify()
    {
        if (soapID >= 0 && !string.IsNullOrEmpty(color) && !string.IsNullOrEmpty(imageUrl))
            return true;

        return false;
    }
    #endregion
}
#endregion
