/*
 * Copies bundled default PDFs from streaming assets into a PDFs folder under the user path and
 * resolves ids to their thumbnails and copied paths. Each configured entry maps an id to a file
 * name, used for both the .png thumbnail and the .pdf. PrepDefaultPDFs runs at Start and is
 * public; files already at the destination are skipped, so repeated runs copy nothing new.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

public class StaticDefaultPDFManager : MonoBehaviour { 
    [SerializeField]
    private List<PDFDefaultData> pdfImages;

    public Texture2D GetPDFTex(int id) {
        // Find returns null for an id not in the list, so reading name then throws.
        string name = pdfImages.Find(x => x.pdfId == id).name;
        return CacheManager.Instance.LoadPNG(Application.streamingAssetsPath + "/TelnonoPDFs/" + name + ".png");
    }

    public string ShowPDF(int id) { 
        string name = pdfImages.Find(x => x.pdfId == id).name;
        return CacheManager.GetBaseUserPath() + "PDFs/" + name + ".pdf";
    }
    // Use this for initialization
    void Start () {
        PrepDefaultPDFs();
	}

    public void CheckDefaultPDFLocation(int id) { 
        
        CopyAndMove(id);
    }

    public void PrepDefaultPDFs() {
        foreach (var row in pdfImages)
        {
            CopyAndMove(row.pdfId);
        }
    }

    public void CopyAndMove(int id) { 
        string name = pdfImages.Find(x => x.pdfId == id).name;
        string sourcePath = Application.streamingAssetsPath + "/TelnonoPDFs/" + name + ".pdf";
        string destPath = CacheManager.GetBaseUserPath() + "PDFs/" + name + ".pdf";
        if (!File.Exists(destPath))
        {
            byte [] newData = Copy(sourcePath);
            if (newData != null) { 
                Move(newData, destPath);
            }
            else
            {
                Debug.Log("BAD PDF DATA!");
            }
        }
        else { Debug.Log("File at "+destPath+" Already Exists"); }
    }

  	private byte[] Copy (string pdfPath)
    {
        // Paths containing # are refused, and the caller logs them as bad data.
        if (pdfPath.Contains("#"))
            return null;

		byte[] newData;
		WWW web = new WWW(pdfPath);
		// Polls the request in a loop on the calling thread until it finishes or reports an error;
		// the method does not return before then.
		while (true) {
			bool done = web.isDone;
			bool hasError = !String.IsNullOrEmpty(web.error);
			if (done && !hasError) {
				Debug.Log ("PDF Load Success: " + pdfPath);
				newData = web.bytes;
				web.Dispose();
				return newData;
			} else if (hasError) {
				Debug.Log("Load PDF Copy Error: " + web.error);
				web.Dispose();
				return null;
			}
		}
    }

    private void Move(byte[] pdfData, string destinationPath)
    {
		// This replaces any existing file, and makes the PDFs folder under the user path if needed.
		Directory.CreateDirectory (Path.GetDirectoryName (destinationPath));
		File.WriteAllBytes (destinationPath, pdfData);
    }
}
