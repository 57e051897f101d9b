/*
 * Parses one system entry with an ID, name, image URL and detail text from JSON, and checks it in
 * Verify.
 */
using UnityEngine;

#region SystemModel
public class SystemModel : AModel
{
    public const string kSystemID = "ID";
    public const string kName = "Name";
    public const string kImage = "Image";
    public const string kDetail = "Detail";

    public int systemID;
    public string name;
    public string imageUrl;
    public string detail;

    public SystemModel(JSONObject json) : base(json)
    {
        // int.Parse throws FormatException if the ID text is not an integer, so construction fails
        // instead of producing a partial model.
        systemID = int.Parse(json.GetField(kSystemID).ToStringPlain());
        name = json.GetField(kName).ToStringPlain();
        imageUrl = json.GetField(kImage).ToStringPlain();
        detail = json.GetField(kDetail).ToStringPlain();

    }

    public override string kLastModified
    {
        get { return "LastModified"; }
    }

    #region implemented abstract members of AModel
    public override bool Verify()
    {
        // The image URL is not checked here, unlike the name and detail.
        if (systemID >= 0 && !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(detail))
            return true;

        return false;
    }
    #endregion
}
#endregion
