/*
 * Manages downloaded PDF documents and their PNG thumbnails. For each buffered entry with a
 * non-empty "PDFUrl", PullData downloads the PDF and a thumbnail whose URL and local path are the
 * PDF's with the extension changed to .png. Only when both files exist does it update the model
 * list, the JSON cache and the saved cache. Models marked fromDefaultCache get their path and
 * thumbnail from the static default PDF manager instead of the base path. Thumbnails are loaded on
 * demand and kept on the model until they are unloaded.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class PDFManager : AModelManager {

	/// <summary>
	/// Used for both thumbnail URLs and local paths, so "docs/guide.pdf" becomes "docs/guide.png".
	/// </summary>
	public const string kThumbnailExtension = ".png";

	private List<PDFModel> pdfs;

	public PDFManager()
	{
		cacheFilename = "PDFs.cache";
		pdfs = new List<PDFModel>();
	}

	public override string GetKey()
	{
		return "ID";
	}

	public override string GetManagerName()
	{
		return "PDF Manager";
	}
	
	public override string GetModelField()
	{
		return "PDFs";
	}

    
	public ReadOnlyCollection<PDFModel> Pdfs 
	{
		get{ return pdfs.AsReadOnly();}
	}	

	public override void ClearModels()
	{
		pdfs.Clear();
	}
    
	public override IEnumerator PullData()
	{
		if( pullBuffer.Count <= 0 )
			yield break;
	
		foreach(JSONObject pullEntry in pullBuffer.list)
		{
			if(!String.IsNullOrEmpty(pullEntry.GetField("PDFUrl").str)) //Validate data.
			{

				//Download image
				string path = GetBasePath() + Path.GetFileName(pullEntry.GetField("PDFUrl").str);
				string url = pullEntry.GetField("PDFUrl").str;
				string thumbPath = Path.ChangeExtension(path,kThumbnailExtension);
				string thumbUrl = Path.ChangeExtension(url,kThumbnailExtension);

				yield return StartCoroutine( CacheManager.Instance.LoadFileToFile( url, path ) );
				if(!File.Exists(path))
				{
					Debug.LogError("Download Failed, object not created for: " + url + " " + path);
					continue;
				}

				// The thumbnail is fetched only after the PDF download succeeds. If the thumbnail
				// fails, the PDF stays on disk, but no model or cache entry is created.
				yield return StartCoroutine( CacheManager.Instance.LoadFileToFile( thumbUrl, thumbPath ) );
				if(!File.Exists(thumbPath))
				{
					Debug.LogError("Download Failed, object not created for: " + thumbUrl + " " + thumbPath);
					continue;
				}

				ModelUpdateOrAdd( pullEntry );
				CacheUpdateOrAdd( pullEntry, cache );
				SaveCache();
				
			}
			else
			{
				Debug.LogWarning("Invalid Entry, ignoring: " + pullEntry.ToString() );
			}
		}

		// The buffer is cleared after the loop, failed entries included, so failed downloads are
		// not retried from it.
		pullBuffer.Clear();
	}

	public override void ModelUpdateOrAdd (JSONObject entry)
	{
		JSONObject field = entry.GetField(GetKey()); 
		int key = int.Parse( field.ToStringPlain() );
		PDFModel found = null;
		
		foreach(PDFModel model in pdfs)
		{
			if(model.pdfID == key)
			{
				found = model;
				break;
			}
			
		}
		
		//Remove entry if found
		if( found != null )
		{
			pdfs.Remove( found );
		}
		
		InitModelFromCache( entry );
	}
	
	public override void InitModelFromCache (JSONObject cachedModel)
	{
		PDFModel model = new PDFModel( cachedModel );
		pdfs.Add( model );
	}

	public PDFModel GetModelByUrlOrID( string pdfUrl, int pdfID )
	{
		PDFModel model = null;
		if(!string.IsNullOrEmpty(pdfUrl))
		{
			// Lookups go through CacheManager.Instance.PDFManager rather than this instance. The
			// URL takes precedence, and the ID is tried only when the URL is empty or unmatched
			// and pdfID is not negative.
			model = CacheManager.Instance.PDFManager.Pdfs.FirstOrDefault(x => x.pdfUrl == pdfUrl);
		}
		if( model == null && pdfID >= 0 ) 
		{ 
			model = CacheManager.Instance.PDFManager.Pdfs.FirstOrDefault(x => x.pdfID == pdfID); 
		} 
		// A warning is logged only when both a URL and an ID other than -1 were given. With an
		// empty URL and an unmatched ID of 4, the method returns null without logging.
		if( model == null && pdfID != -1 && !string.IsNullOrEmpty(pdfUrl) ) 
		{ 
			Debug.LogWarning("Cannot find cached PDF with id OR url: " + pdfID + "  " + pdfUrl); 
		} 	
		return model;
	}

	public string GetPdfFilename (JSONObject entry)
	{
		if(entry!=null && !string.IsNullOrEmpty(entry.GetField("PDFUrl").ToStringPlain()))
		{
			return Path.GetFileName(entry.GetField("PDFUrl").ToStringPlain());
		}

		return null;
	}

	public string GetPdfThumbnailPath(PDFModel model)
	{
		if(model!=null && !string.IsNullOrEmpty(model.filename))
		{
			return GetBasePath() + Path.ChangeExtension(model.filename,kThumbnailExtension);
		}
		return null;
	}	

	public string GetPdfPath(PDFModel model)
	{
		if (model != null && model.fromDefaultCache) {
			Debug.Log("Getting local path for a default (baked-in) PDF: " + model.filename);
			// Default PDFs return whatever ShowPDF gives for their ID, and their filename is not
			// checked.
			return AssetManager.Instance.StaticDefaultPDFManager.ShowPDF(model.pdfID);
		} else if (model!=null && !string.IsNullOrEmpty(model.filename)) {
			return GetBasePath() + model.filename;
		}
		return null;
	}

	public Texture2D GetPdfThumbnail(string filename)
	{
		PDFModel model = Pdfs.FirstOrDefault(x => x.filename == filename);
		
		if(model == null)
		{
			Debug.LogError("pdf filename " + filename + " not found!");
			return null;
		}
		

		// The thumbnail is loaded once per model, and later calls return the stored texture.
		if(model.loadedPdfThumbnail == null)
		{
			if (model.fromDefaultCache) {
				Debug.Log("Loading a default PDF thumbnail image, filename: " + filename);
				
				model.loadedPdfThumbnail = AssetManager.Instance.StaticDefaultPDFManager.GetPDFTex(model.pdfID);
			} else {
				model.loadedPdfThumbnail = CacheManager.Instance.LoadPNG(GetPdfThumbnailPath(model));
			}
		}
		
		return model.loadedPdfThumbnail;
	}

	public void UnloadPdfThumbnail(string filename)
	{
		PDFModel model = Pdfs.FirstOrDefault(x => x.filename == filename);
		
		if(model == null)
		{
			Debug.LogError("pdf filename " + filename + " not found!");
			return;
		}

		// The stored texture, which may be null, is passed to UnloadTexture. The model's reference
		// itself is not reset here.
		AssetManager.UnloadTexture(model.loadedPdfThumbnail);
	}

	public void UnloadAssets()
	{
		foreach( PDFModel model in Pdfs )
		{
			AssetManager.UnloadTexture(model.loadedPdfThumbnail);
		}
	}
	
	public override void Clean (JSONObject localEntry)
	{
		//Cleaning not used for PDFs, but here in case.
		int ID = Convert.ToInt32(GetIDValue(localEntry));
		PDFModel model = pdfs.Find (x => x.pdfID == ID );
		
		if(model != null)
			pdfs.Remove(model);
	}

}// end PDFManager
