/*
 * Parses a PDF record, takes its local filename from the last segment of its URL, and verifies
 * that the PDF and its thumbnail exist on disk.
 */
using UnityEngine;
using System.IO;


public class PDFModel : AModel {

    public const string kPDFID       = "ID";
    public const string kPDFName     = "PDFName";
    public const string kPDFUrl      = "PDFUrl";

    public int pdfID;
    public string name;
    public string pdfUrl;
    public string filename;
    public Texture2D loadedPdfThumbnail;

    public PDFModel( JSONObject json ) : base( json ) {
        pdfID = int.Parse( json.GetField( kPDFID ).ToStringPlain() );
        pdfUrl = json.GetField( kPDFUrl ).ToStringPlain();
        name = Clean( json.GetField( kPDFName ).ToStringPlain() );
        // A URL ending in /docs/guide.pdf yields guide.pdf. A URL ending in a slash yields an
        // empty filename, which then fails Verify.
        filename = Path.GetFileName( pdfUrl );
    }

    public override string kLastModified {
        get {
            return "LastModified";
        }
    }

    public string Clean( string dirtyString ) {
        return dirtyString;
    }

    public override bool Verify() {
        // Default-cache records skip both file checks but still need an ID, name, URL and
        // filename.
        if ( this.pdfID >= 0 && !string.IsNullOrEmpty(this.name) && !string.IsNullOrEmpty( this.pdfUrl ) && !string.IsNullOrEmpty( this.filename ) && 
            ( this.fromDefaultCache
                || ( !this.fromDefaultCache && File.Exists( CacheManager.Instance.PDFManager.GetPdfPath(this) )))
            && ( this.fromDefaultCache || ( !this.fromDefaultCache && File.Exists( CacheManager.Instance.PDFManager.GetPdfThumbnailPath(this) ) ) ) ) {
            return true;
        }
        return false;
    }
}
