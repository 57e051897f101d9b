/*
 * Parses a home-screen tile record with its group ID, slice ID and image URL.
 */
using UnityEngine;

public class HomeTileModel : AModel {

	public const string kTileGroupID 	= "TileGroupID";
	/// <summary>
	/// The key text is SlicedID, which differs from the member name; the JSON must use that exact
	/// spelling.
	/// </summary>
	public const string kSliceID 				= "SlicedID";
	private const string kImageUrl 			= "HomeTileUrl";
	
	public int tileGroupID;
	public int sliceID;
	public string imageUrl;
	public HomeTileModel( JSONObject json ) : base( json ) {
		// Both IDs go through int.Parse, which throws on missing or non-integer text.
		tileGroupID = int.Parse( json.GetField( kTileGroupID ).ToStringPlain() );
		sliceID = int.Parse( json.GetField( kSliceID ).ToStringPlain() );
		imageUrl = json.GetField( kImageUrl ).ToStringPlain();
	}

	public override string kLastModified {
		get {
			return "LastModified";
		}
	}
}
