/*
 * Opens a PDF file in an external viewer. In the editor, the path is handed to the system URL
 * handler. Elsewhere, it is wrapped in a file URI and sent as an Android view intent with a PDF
 * content type, started from Unity's current activity.
 */
using UnityEngine;
using System.Collections;
using System;

public class PDFViewer {

	const string ACTION_VIEW = "android.intent.action.VIEW";
	const string FLAG_ACTIVITY_NO_HISTORY = "FLAG_ACTIVITY_NO_HISTORY";

	public static IEnumerator ShowPDF (string url)
    {
        if (Application.isEditor)
        {
            Application.OpenURL(url);
            yield return new WaitForEndOfFrame();
            yield break;
        }

		// The caller passes a bare path, so the file scheme is added here.
		string urlToOpen = "file://" + url;
		AndroidJavaClass uriBuilder = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject uri =  uriBuilder.CallStatic<AndroidJavaObject>("parse",urlToOpen);

		object [] args = new object[2] { ACTION_VIEW, uri };
		AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent",args);
		intent.Call<AndroidJavaObject>("setDataAndType",uri,"application/pdf");

		AndroidJavaClass androidJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = androidJC.GetStatic<AndroidJavaObject>("currentActivity");
		jo.Call("startActivity", intent);
	}

	private static bool isFileURL(String url) {
        return new Uri(url).IsFile;
    }
	
}
