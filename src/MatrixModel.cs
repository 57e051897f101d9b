/*
 * Parses a matrix record that links a dispenser, dispenser color, brand, soap and home tile by
 * their IDs. Verify is not overridden, so these records always pass the base check.
 */
using UnityEngine;

public class MatrixModel : AModel {

	private const string kMatrixID = "ID";
	private const string kDispenserID = "DispenserID";
	private const string kDispenserColorID = "DispenserColorID";
	private const string kBrandID = "BrandID";
	private const string kSoapID = "SoapID";
	private const string kHomeTileID = "HomeTileID";

	public int matrixID;
	public int dispenserID;
	public int dispenserColorID;
	public int brandID;
	public int soapID;
	public int homeTileID;

	public MatrixModel( JSONObject json ) : base( json ) {
		// Every ID field is required. A missing field or non-integer text throws, so a malformed
		// record stops construction instead of producing a partial model.
		matrixID = int.Parse( json.GetField( kMatrixID ).ToStringPlain() );
		dispenserID = int.Parse( json.GetField( kDispenserID ).ToStringPlain() );
		dispenserColorID = int.Parse( json.GetField( kDispenserColorID ).ToStringPlain() );
		brandID = int.Parse( json.GetField( kBrandID ).ToStringPlain() );
		soapID = int.Parse( json.GetField( kSoapID ).ToStringPlain() );
		homeTileID = int.Parse( json.GetField( kHomeTileID ).ToStringPlain() );
	}

	public override string kLastModified {
		get {
			return "LastModified";
		}
	}
}
