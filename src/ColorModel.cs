/*
 * Parses a color record and validates it against its optional logo decal and the color it derives
 * from.
 */
using UnityEngine;

public class ColorModel : AModel {

	public const string kColorID = "ID";
	public const string kName = "Name";
	public const string kImage = "Image";
	public const string kLogoDecalID = "LogoDecalID";
	public const string kOriginalColorID = "OriginalColorID";

	public int colorID;
	public string name;
	public string imageUrl;
	public int logoDecalID;
	public int originalColorID;

	public ColorModel( JSONObject json ) : base( json ) {
		// Numeric fields are read as JSON numbers and truncated to int.
		colorID = (int)json.GetField( kColorID ).n;
		name = json.GetField( kName ).ToStringPlain();
		imageUrl = json.GetField( kImage ).ToStringPlain();
		logoDecalID = (int)json.GetField( kLogoDecalID).n;
		originalColorID = (int)json.GetField( kOriginalColorID ).n;
	}

	public override string kLastModified {
		get {
			return "LastModified";
		}
	}

	public override bool Verify() {
		// Requires a non-negative ID, a name, and an original color that exists and has no decal
		// (logoDecalID of -1). A decal ID of -1 means no decal, while a non-negative decal ID on a
		// default-cache record fails.
		if ( colorID >= 0 && !string.IsNullOrEmpty( name ) && (logoDecalID == -1 || ( logoDecalID >= 0 && !this.fromDefaultCache ) )
			&& originalColorID >= 0 && CacheManager.Instance.ColorManager.GetColor( originalColorID ) != null && CacheManager.Instance.ColorManager.GetColor( originalColorID ).logoDecalID == -1) {
			// With a decal, the result is the decal's own Verify, and false if the decal is not
			// found.
			if ( logoDecalID >= 0 ) {
				LogoDecalModel logoDecal = CacheManager.Instance.LogoDecalManager.GetLogoDecal( logoDecalID );
				if ( logoDecal != null ) {
					return logoDecal.Verify();
				}
			}
			else {
				return true;
			}
		}
		
		return false;
	}
}
