/*
 * Parses a logo decal record and resolves its local image filename through the logo decal manager.
 * loadedDecal is not set here.
 */
using UnityEngine;
using System.IO;

public class LogoDecalModel : AModel {

	public const string kLogoDecalID = "ID";
	public const string kName = "Name";
	public const string kImageUrl = "Image";

	public int logoDecalID;
	public string name;
	public string imageUrl;
	public string filename;
	public Texture2D loadedDecal;

	public LogoDecalModel( JSONObject json ) : base( json ) {
		logoDecalID = int.Parse( json.GetField( kLogoDecalID ).ToStringPlain() );
		name = json.GetField( kName ).ToStringPlain();
		imageUrl = json.GetField( kImageUrl ).ToStringPlain();
		filename = CacheManager.Instance.LogoDecalManager.GetLogoDecalLocalFilename( json );
	}

	public override string kLastModified {
		get {
			return "LastModified";
		}
	}

	public override bool Verify() {
		// Needs a non-negative ID, a name and an image URL. The image file must also exist locally
		// unless the record came from the default cache.
		if ( logoDecalID >= 0 && !string.IsNullOrEmpty( name ) && !string.IsNullOrEmpty( imageUrl) && ( this.fromDefaultCache || ( !this.fromDefaultCache && File.Exists( CacheManager.Instance.LogoDecalManager.GetLogoDecalPath( this ) ) ) ) ) {
			return true;
		}
		return false;
	}
}
