// Stands in for the Android utility plug-in: the phone's gallery is the folder
// persistentDataPath/Gallery, and no native progress dialog is shown.
using System.IO;
using UnityEngine;

namespace Prime31 {
	public class EtceteraAndroid {
		// Copies the image at `path` into the gallery under `name`; nothing when there is no image.
		public static void saveImageToGallery(string path, string name) {
			if (!File.Exists(path)) return;
			string gallery = Path.Combine(Application.persistentDataPath, "Gallery");
			Directory.CreateDirectory(gallery);
			File.Copy(path, Path.Combine(gallery, name), true);
		}

		public static void hideProgressDialog() {}
	}
}
