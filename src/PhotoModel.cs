/*
 * Holds a saved photo and its design details, either parsed from JSON or created locally, and
 * ToJson writes it back to JSON. The photo manager supplies the local image filename, from the
 * JSON in one constructor and from the unique photo ID in the other. Verify checks both image
 * files on disk and, once the photo is marked as sent, requires a screenshot URL.
 */
using UnityEngine;
using System.IO;

public class PhotoModel : AModel {

	public const string kPhotoID 			= "ID";
	public const string kUniquePhotoID 		= "UniquePhotoID";
	public const string kScreenshotUrl 		= "ScreenshotUrl";
	public const string kBrandName 			= "BrandName";
	public const string kDispenserName 		= "DispenserName";
	public const string kFasciaColor 		= "FasciaColor";
	public const string kCabColor 			= "CabColor";
	public const string kPattern 			= "Pattern";
	public const string kFormula 			= "Formula";
	public const string kFavorite 			= "Favorite";
	
	public const string kUniqueID = "UniqueID";

	public int photoID;
	public string uniquePhotoID;
	public string screenshotUrl;
	public string brandName;
	public string dispenserName;
	public string fasciaColor;
	public string cabColor;
	public string pattern;
	public string formula;
	public bool favorite;
	public string uniqueID;

	public string filename;
	public Texture2D loadedPhoto;
	public Texture2D loadedPhotoThumbnail;


	public PhotoModel( JSONObject json ) : base( json ) {
		photoID 			= int.Parse( json.GetField( kPhotoID ).ToStringPlain() );
		uniquePhotoID		= json.GetField( kUniquePhotoID ).ToStringPlain();
		brandName 			= json.GetField( kBrandName ).ToStringPlain();
		dispenserName 		= json.GetField( kDispenserName ).ToStringPlain();
		fasciaColor 		= json.GetField( kFasciaColor ).ToStringPlain();
		cabColor 			= json.GetField( kCabColor ).ToStringPlain();
		pattern 			= json.GetField( kPattern ).ToStringPlain();
		formula 			= json.GetField( kFormula ).ToStringPlain();
		// Favorite is read as a JSON boolean.
		favorite 			= json.GetField( kFavorite ).b;
		screenshotUrl 		= json.GetField( kScreenshotUrl ).ToStringPlain();
		uniqueID 			= json.GetField( kUniqueID ).ToStringPlain();
		filename 			= CacheManager.Instance.PhotoManager.GetPhotoImageLocalFilename( json );
	}

	/// <summary>
	/// The parameterless base constructor runs implicitly, so region is Global and both flags are
	/// false. photoID stays 0, and the screenshot URL and unique ID stay null.
	/// </summary>
	public PhotoModel( string uniquePhotoID, string brandName, string dispenserName, System.DateTime dateTimeCreated, string fasciaColor, string cabColor, string pattern, string formula, bool favorite) {
		this.uniquePhotoID  = uniquePhotoID;
		this.brandName      = brandName;
		this.dispenserName  = dispenserName;
		this.fasciaColor    = fasciaColor;
		this.cabColor       = cabColor;
		this.pattern        = pattern;
		this.formula        = formula;
		this.favorite       = favorite;
		// The creation time is stored as lastModified, which ToJson writes under DateTimeCreated.
		base.lastModified   = dateTimeCreated;
		this.filename       = CacheManager.Instance.PhotoManager.GetPhotoImageLocalFilename( uniquePhotoID );
	}

	/// <summary>
	/// Timestamp key is DateTimeCreated, used both by the JSON constructor and by ToJson.
	/// </summary>
	public override string kLastModified {
		get {
			return "DateTimeCreated";
		}
	}

	/// <summary>
	/// The timestamp is written in CacheManager.dateTimeFormat. Region is always written as Global
	/// instead of the field's value, and fromDefaultCache is not written, so a reloaded photo reads
	/// it as false.
	/// </summary>
	public JSONObject ToJson() {
		JSONObject json = new JSONObject();
		json.AddField( kPhotoID, this.photoID );
		json.AddField( kUniquePhotoID, this.uniquePhotoID );
		json.AddField( kBrandName, this.brandName );
		json.AddField( kDispenserName, this.dispenserName );
		json.AddField( kFasciaColor, this.fasciaColor );
		json.AddField( kCabColor, this.cabColor );
		json.AddField( kPattern, this.pattern );
		json.AddField( kFormula, this.formula );
		json.AddField( kFavorite, this.favorite );
		json.AddField( kScreenshotUrl, this.screenshotUrl );
		json.AddField( kUniqueID, this.uniqueID );		
		json.AddField( kLastModified, this.lastModified.ToString( CacheManager.dateTimeFormat ) );
		json.AddField( kRegion, AModel.kRegionGlobal );		
		json.AddField( kSentToServer, this.sentToServer );
		return json;
	}

	public override bool Verify() {
		// Both the full image and the thumbnail must exist, with no default-cache exemption. A
		// photo marked as sent also needs a screenshot URL.
		if ( photoID >= 0 && !string.IsNullOrEmpty( uniquePhotoID ) && File.Exists( CacheManager.Instance.PhotoManager.GetPhotoImagePath( this ) ) && File.Exists( CacheManager.Instance.PhotoManager.GetPhotoImageThumbnailPath( this ) )
		    && (!sentToServer || ( sentToServer && !string.IsNullOrEmpty( screenshotUrl ) ) ) ) {
			return true;
		}
		else return false;
	}
}
