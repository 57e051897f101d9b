/*
 * Follows photos from capture to the server and through the gallery. Snap dresses the Customize
 * scene and captures it, ReviewScene builds the PhotoReview level that follows, and Save puts a
 * small photo straight into AssetManager. Push runs frames until the PhotoManager's buffers are
 * empty and every photo is marked sent, so any check on the server or on a fresh install comes
 * after it. GalleryScene rebuilds a gallery level with its inspector wiring for each load, and
 * ServerPhoto reads the server's gallery directly. Each test starts from Harness.Reset with the
 * rep's saved log-in.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PhotoTests
{
	/// <summary>
	/// Looks the Holder up by tag on each call instead of caching it.
	/// </summary>
	static Holder TheHolder()
	{
		return GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>();
	}

	// The customize screen dressed as a user would, then another system if one is given, then its
	// snap button: captures and runs until "PhotoReview" is loaded.
	static void Snap(string system = null)
	{
		CustomizeTests.Scene s = CustomizeTests.Load();
		CustomizeTests.Dress(s, "LTX", 1, "White", 1, "Blue", "Waves", "LTX Lotion");
		if (system != null)
			s.systems[system].SystemToggle_Click(system);
		GameObject ui = Harness.SceneObject("UI");
		ScreenshotCaptureControllerCu capture = Harness.SceneObject("Capture").AddComponent<ScreenshotCaptureControllerCu>();
		EngineHost.SetField(capture, "screenshotName", "Screenshot.png");
		EngineHost.SetField(capture, "uiComponents", new[] { ui });
		ui.SetActive(true);
		capture.gameObject.SetActive(true);
		EngineHost.Frame();
		// The click must hide the UI objects at once, before the capture, and the level change
		// follows within 100 frames.
		capture.ScreenCaptureButton_Click();
		Assert.False(ui.activeSelf);
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "PhotoReview", 100));
	}

	// The "PhotoReview" level as it loads: the background image and the review controller.
	static PhotoReview ReviewScene()
	{
		GameObject background = Harness.SceneObject("Background");
		background.AddComponent<GUITexture>();
		background.AddComponent<BackgroundImageSizeScript>();
		PhotoReview review = Harness.SceneObject("Review").AddComponent<PhotoReview>();
		EngineHost.SetField(review, "backgroundImageGO", background);
		EngineHost.SetField(review, "uiComponents", new GameObject[0]);
		// Activated only after both fields are set, as a level load does, then run for one frame.
		background.SetActive(true);
		review.gameObject.SetActive(true);
		EngineHost.Frame();
		return review;
	}

	[Fact]
	public void SnapSavesThePhotoWithTheCustomizeChoices()
	{
		Harness.Reset();
		Assert.Equal("Home", Harness.StartAs(Harness.RepEmail, Harness.RepPasscode));

		Snap();
		// The capture leaves no file in the data folder. The shot is kept in memory at full screen
		// width, and LastLevel records where review should return.
		Assert.False(File.Exists(Path.Combine(Harness.DataPath, "Screenshot.png")));
		Assert.Equal("Customize", PlayerPrefs.GetString(Holder.LastLevel));
		Texture2D shot = SingletonStore<SingletonManager>.Instance.screenshotTexture;
		Assert.Equal(Screen.width, shot.width);
		// Cancelling returns to Customize and saves nothing.
		ReviewScene().CancelButton_Click();
		Assert.Equal("Customize", Application.loadedLevelName);
		Assert.Empty(AssetManager.Instance.GetPhotoList());

		Snap();
		PhotoReview review = ReviewScene();
		shot = SingletonStore<SingletonManager>.Instance.screenshotTexture;
		Assert.Same(shot, GameObject.Find("Background").GetComponent<GUITexture>().texture);
		review.SaveButton_Click();
		Assert.Equal("Customize", Application.loadedLevelName);
		Assert.Equal(Holder.Success, PlayerPrefs.GetString(Holder.ScreenCaptureCheck));
		// Saving halves the in-memory texture, and the stored thumbnail is a quarter of the screen
		// width. For example, an 800-pixel-wide screen gives a 400-pixel photo and a 200-pixel
		// thumbnail.
		Assert.Equal(Screen.width / 2, shot.width);
		PhotoModel photo = Assert.Single(AssetManager.Instance.GetPhotoList());
		Assert.Equal(new[] { "LTX", "Blue", "White", "Waves", "LTX Lotion" }, new[] { photo.dispenserName, photo.fasciaColor, photo.cabColor, photo.pattern, photo.formula });
		Assert.True(File.Exists(Path.Combine(Harness.DataPath, Harness.RepEmail, photo.filename)));
		Assert.Equal(Screen.width / 2, AssetManager.Instance.GetPhoto(photo.uniquePhotoID).width);
		Assert.Equal(Screen.width / 4, AssetManager.Instance.GetPhotoThumbnail(photo.uniquePhotoID).width);

		Snap("FMX-20"); // the FMX-20 has no pattern: the LTX's is not carried over
		ReviewScene().SaveButton_Click();
		// The FMX-20 photo's pattern is stored as an empty string rather than the LTX's "Waves".
		Assert.Equal("", AssetManager.Instance.GetPhotoList().Single(p => p.dispenserName == "FMX-20").pattern);
		Assert.Empty(EngineHost.Exceptions);
	}

	static PhotoManager Photos { get { return CacheManager.Instance.PhotoManager; } }

	static string Save(string dispenser)
	{
		// One white pixel at (3, 4) on a 64 by 48 texture, so a copy synced back from the server
		// can be checked by its width and that pixel.
		Texture2D texture = new Texture2D(64, 48);
		texture.SetPixel(3, 4, Color.white);
		// Returns the photo's uniquePhotoID, which the tests use to find, favourite and delete it.
		return AssetManager.Instance.SavePhoto(texture, "", dispenser, "Black", "White", "None", "Foam");
	}

	static PhotoModel Photo(string uniquePhotoID)
	{
		// FirstOrDefault gives null once a photo is deleted, which is what Assert.Null(Photo(b))
		// relies on.
		return AssetManager.Instance.GetPhotoList().FirstOrDefault(p => p.uniquePhotoID == uniquePhotoID);
	}

	// Runs frames until CacheManager.Update's push has sent every buffer.
	static void Push()
	{
		// Waits up to 1000 frames. Checking the sent flag as well as the empty buffers covers a
		// push that has emptied its buffers but is not yet finished.
		Assert.True(EngineHost.RunUntil(() => !Photos.IsPushingData && Photos.pushBuffer.Count == 0 && Photos.updateBuffer.Count == 0
			&& Photos.deleteBuffer.Count == 0 && Photos.Photos.All(p => p.sentToServer), 1000));
	}

	[Fact]
	public void SavedPhotosReachTheServerAndSyncToANewInstall()
	{
		Harness.Reset();
		Assert.Equal("Home", Harness.StartAs(Harness.RepEmail, Harness.RepPasscode));
		// Three photos, with one favourited before any push, so the favourite must travel with the
		// first upload.
		string kept = Save("LTX"), deleted = Save("ADX"), early = Save("FMX-20");
		AssetManager.Instance.FavoritePhoto(Photo(early), true);
		// a photo saved, then deleted, while a push waits on the server goes with the next push
		Assert.True(EngineHost.RunUntil(() => Photos.IsPushingData, 400));
		string late = Save("LTX");
		Push();
		// After the first push, every photo on the phone, including the one saved while the push
		// was in flight, has a server URL.
		Assert.All(AssetManager.Instance.GetPhotoList(), p => Assert.False(string.IsNullOrEmpty(p.screenshotUrl)));
		// Second round: a favourite change and a delete before the push starts, then a delete of
		// the late photo while the push is in flight.
		AssetManager.Instance.FavoritePhoto(Photo(kept), true);
		AssetManager.Instance.DeletePhoto(deleted);
		Assert.True(EngineHost.RunUntil(() => Photos.IsPushingData, 400));
		AssetManager.Instance.DeletePhoto(late);
		Push();
		Assert.Empty(EngineHost.Exceptions);

		// Same server, empty phone. The sync must bring back only the kept and early photos, both
		// favourited, and the kept one's image with its size and marked pixel.
		Harness.NewInstall();
		Assert.Equal("Home", Harness.StartAs(Harness.RepEmail, Harness.RepPasscode));
		Assert.Equal(new[] { kept, early }.OrderBy(id => id), AssetManager.Instance.GetPhotoList().Select(p => p.uniquePhotoID).OrderBy(id => id));
		Assert.True(Photo(kept).favorite && Photo(early).favorite);
		Assert.Equal("FMX-20", Photo(early).dispenserName);
		Texture2D synced = AssetManager.Instance.GetPhoto(kept);
		Assert.Equal(64, synced.width);
		Assert.Equal(Color.white, (Color)synced.GetPixel(3, 4));
		Assert.Empty(EngineHost.Exceptions);
	}

	// The gallery's level ("ImageGallery" or "SnapShot") as it loads, with its inspector wiring.
	class GalleryScene
	{
		public PhotoSceneController scene;
		public GalleryController gallery;
		public Animator animator;
		public Text selectText;
		public Image largeImage;
		public Button back, select, fav, share, delete, confirmDelete, all, favs, all2, favs2;
		public Scrollbar scrollbar;
		public GameObject content;
		public ColorBlock active = new ColorBlock { normalColor = Color.gray };

		/// <summary>
		/// The level is loaded first and then built, so these objects belong to it, and a later
		/// level load leaves them behind.
		/// </summary>
		public GalleryScene(string level)
		{
			Application.LoadLevel(level);
			GameObject prefab = new GameObject("Cell");
			prefab.AddComponent<Button>();
			GalleryElement cell = prefab.AddComponent<GalleryElement>();
			GameObject Child(string name) { GameObject go = new GameObject(name); go.transform.SetParent(prefab.transform); return go; }
			cell.image = Child("Thumb").AddComponent<Image>();
			cell.favoriteImage = Child("FavIcon").AddComponent<Image>();
			cell.selectedImage = Child("SelectIcon").AddComponent<Image>();
			// Both icons start hidden. Select mode turns the selection icons on, and favourites
			// turn their star on.
			cell.favoriteImage.enabled = cell.selectedImage.enabled = false;
			Child("Date").AddComponent<Text>();
			EngineHost.SetField(cell, "activeColor", Color.white);
			EngineHost.SetField(cell, "inactiveColor", Color.gray);
			// The cell becomes the prefab only after its images and colours are set, so every cell
			// the gallery makes inherits them.
			EngineHost.MakePrefab(prefab);

			GameObject root = Harness.SceneObject("PhotoScene");
			root.tag = "SceneController";
			scene = root.AddComponent<PhotoSceneController>();
			gallery = root.AddComponent<GalleryController>();
			animator = root.AddComponent<Animator>();
			content = Harness.SceneObject("Content", root.transform);
			largeImage = Harness.SceneObject("LargeImage", root.transform).AddComponent<Image>();
			selectText = Harness.SceneObject("SelectText", root.transform).AddComponent<Text>();
			scrollbar = Harness.SceneObject("Scrollbar", root.transform).AddComponent<Scrollbar>();
			// A scrollbar value of 1 is the top of the list, which is where the scroll test
			// expects the first cells to load.
			scrollbar.value = 1f;
			Button Button(string name) { return Harness.SceneObject(name, root.transform).AddComponent<Button>(); }
			(back, select, fav, share, delete) = (Button("Back"), Button("Select"), Button("Fav"), Button("Share"), Button("Delete"));
			(confirmDelete, all, favs, all2, favs2) = (Button("ConfirmDelete"), Button("All"), Button("Favs"), Button("All2"), Button("Favs2"));
			Harness.SceneObject("DeleteButtonX", root.transform).AddComponent<Image>();
			// popupButton and popupButton2 both get the one confirm button.
			foreach (var field in new (string, object)[] { ("animator", animator), ("largeImage", largeImage), ("galleryController", gallery),
				("selectButtonText", selectText), ("backButton", back), ("favButton", fav.gameObject), ("shareButton", share.gameObject),
				("deleteButton", delete.gameObject), ("popupButton", confirmDelete), ("popupButton2", confirmDelete) })
				EngineHost.SetField(scene, field.Item1, field.Item2);
			foreach (var field in new (string, object)[] { ("contentObject", content), ("galleryElementPrefab", prefab), ("sceneController", scene),
				("scrollbar", scrollbar), ("deleteButton", delete), ("favButton", fav), ("shareButton", share), ("deletePopup", confirmDelete) })
				EngineHost.SetField(gallery, field.Item1, field.Item2);
			// Both toggle components get the same active colours, each with its own pair of
			// buttons. Only All and Favs are hooked to the gallery below, while All2 and Favs2
			// carry no listeners here.
			foreach (var (toggle, allButton, favButton) in new[] { ((MonoBehaviour)root.AddComponent<ToggleControl>(), all, favs),
				(root.AddComponent<PhotoToggleButtonController>(), all2, favs2) })
			{
				EngineHost.SetField(toggle, "allButton", allButton);
				EngineHost.SetField(toggle, "favButton", favButton);
				EngineHost.SetField(toggle, "activeColorBlock", active);
			}
			select.onClick.AddListener(scene.ToggleSelectState);
			fav.onClick.AddListener(() => gallery.SetFavorite(true));
			share.onClick.AddListener(gallery.shareSelected);
			delete.onClick.AddListener(gallery.DeleteButton_Click);
			confirmDelete.onClick.AddListener(gallery.DeleteSelected);
			all.onClick.AddListener(gallery.DisplayAll);
			favs.onClick.AddListener(gallery.DisplayFavorites);
			// Only direct children are set. Fav, Share, Delete and the delete confirmation start
			// hidden, and select mode or a delete press shows them.
			foreach (Transform child in root.transform)
				child.gameObject.SetActive(!new[] { "Fav", "Share", "Delete", "ConfirmDelete" }.Contains(child.name));
			root.SetActive(true);
			EngineHost.Frame();
		}

		/// <summary>
		/// Passing true includes inactive cells, because the Favourites view hides the rest rather
		/// than removing them.
		/// </summary>
		public GalleryElement[] Cells { get { return content.GetComponentsInChildren<GalleryElement>(true); } }

		public GalleryElement Cell(string uniquePhotoID)
		{
			// First throws when no cell holds the photo, so a missing cell fails the test at the
			// lookup.
			return Cells.First(c => c.photoModel.uniquePhotoID == uniquePhotoID);
		}

		// A tap on a cell, as its Button would.
		public void Tap(string uniquePhotoID)
		{
			Cell(uniquePhotoID).GetComponent<Button>().onClick.Invoke();
		}
	}

	// The photo's entry in the server's GetGallery answer, or null.
	static JSONObject ServerPhoto(string uniquePhotoID)
	{
		// Posts the rep's email and passcode straight to the server, bypassing the app, so the
		// test reads what the server holds.
		string body = "{\"UserData\":{\"Email\":\"" + Harness.RepEmail + "\",\"Credential\":\"" + Harness.RepPasscode + "\"}}";
		using (HttpClient client = new HttpClient())
		{
			HttpResponseMessage response = client.PostAsync(Environment.GetEnvironmentVariable("UNITY_WWW_SERVER") + "/v3WS/v3SyncWS.asmx/GetGallery",
				new StringContent(body, Encoding.UTF8, "application/json")).Result;
			JSONObject entry;
			// The reply's "d" field is searched for the element whose UniquePhotoID matches; entry
			// is null when none does.
			new JSONObject(response.Content.ReadAsStringAsync().Result).GetField("d").TryGetElementContaining("UniquePhotoID", uniquePhotoID, out entry);
			return entry;
		}
	}

	[Fact]
	public void GallerySelectsFavoritesDeletesAndShares()
	{
		Harness.Reset();
		Assert.Equal("Home", Harness.StartAs(Harness.RepEmail, Harness.RepPasscode));
		string a = Save("LTX"), b = Save("ADX"), c = Save("FMX-20");
		Push();

		GalleryScene view = new GalleryScene(Holder.ImageGallery);
		Assert.Equal(3, view.Cells.Length);
		Assert.All(view.Cells, cell => Assert.NotNull(cell.image.sprite));
		view.all.onClick.Invoke(); // the view that already shows: the gallery stays as it is
		view.select.onClick.Invoke();
		Assert.Equal("Cancel", view.selectText.text);
		Assert.True(view.fav.gameObject.activeSelf && view.share.gameObject.activeSelf && view.delete.gameObject.activeSelf);
		Assert.All(view.Cells, cell => Assert.True(cell.selectedImage.enabled));
		// Tapping b twice deselects it, leaving only a selected.
		view.Tap(a);
		view.Tap(b);
		view.Tap(b);
		Assert.Equal(new[] { a }, view.Cells.Where(cell => cell.isSelected).Select(cell => cell.photoModel.uniquePhotoID));
		view.fav.onClick.Invoke();
		Assert.True(Photo(a).favorite && view.Cell(a).favoriteImage.enabled);

		// Deleting the selected photo, after the favourite tap, takes it off the phone and the server.
		view.Tap(a);
		view.Tap(b);
		view.delete.onClick.Invoke();
		Assert.True(view.confirmDelete.gameObject.activeSelf);
		view.confirmDelete.onClick.Invoke();
		EngineHost.Frame();
		// The remaining cells keep their order, and every file whose name starts with b's ID is
		// gone from the rep's folder.
		Assert.Equal(new[] { a, c }, view.Cells.Select(cell => cell.photoModel.uniquePhotoID));
		Assert.Null(Photo(b));
		Assert.Empty(Directory.GetFiles(Path.Combine(Harness.DataPath, Harness.RepEmail), b + "*"));
		view.select.onClick.Invoke();
		Assert.Equal("Select", view.selectText.text);
		// The Fav view shows the favourites only, tapped twice too; the toggles colour the active button.
		view.favs.onClick.Invoke();
		view.favs.onClick.Invoke();
		view.favs2.onClick.Invoke();
		Assert.Equal(new[] { a }, view.Cells.Where(cell => cell.gameObject.activeSelf).Select(cell => cell.photoModel.uniquePhotoID));
		Assert.Equal(new[] { false, true, false, true }, new[] { view.all, view.favs, view.all2, view.favs2 }.Select(b => b.colors.Equals(view.active)));
		view.all.onClick.Invoke();
		view.all2.onClick.Invoke();
		Assert.All(view.Cells, cell => Assert.True(cell.gameObject.activeSelf));
		Assert.Equal(new[] { true, false, true, false }, new[] { view.all, view.favs, view.all2, view.favs2 }.Select(b => b.colors.Equals(view.active)));

		Push();
		// The favourite set in the gallery and the delete both reached the server.
		Assert.True(ServerPhoto(a).GetField("Favorite").b);
		Assert.Null(ServerPhoto(b));

		// A tap outside select mode enlarges the photo; its favourite button flips that one; back dismisses it.
		view.Tap(c);
		Assert.Equal(c, view.scene.uniquePhotoIdEnlarged);
		Assert.Equal(64, view.largeImage.sprite.texture.width);
		Assert.Contains("EnlargeImage", view.animator.firedTriggers);
		view.fav.onClick.Invoke();
		Assert.True(Photo(c).favorite);
		Assert.True(Photo(a).favorite);
		view.share.onClick.Invoke();
		Assert.Equal(new[] { c }, TheHolder().ImageList);
		// The first Back only dismisses the enlarged photo. The second Back leaves the gallery for
		// Home.
		view.back.onClick.Invoke();
		Assert.False(view.scene.isEnlarged);
		Assert.Contains("Dismiss", view.animator.firedTriggers);
		Push();
		Assert.True(ServerPhoto(c).GetField("Favorite").b);
		view.back.onClick.Invoke();
		EngineHost.Frame();
		Assert.Equal("Home", Application.loadedLevelName);

		// Choosing photos for a share: the "SnapShot" level queues them and returns to the last level.
		PlayerPrefs.SetString(Holder.LastLevel, "Customize");
		TheHolder().ImageList.Clear();
		view = new GalleryScene("SnapShot");
		// In SnapShot select mode, Fav stays hidden and Share queues the selection in tap order.
		view.select.onClick.Invoke();
		Assert.False(view.fav.gameObject.activeSelf);
		view.Tap(a);
		view.Tap(c);
		view.share.onClick.Invoke();
		EngineHost.Frame();
		Assert.Equal(new[] { a, c }, TheHolder().ImageList);
		Assert.Equal(Holder.Success, PlayerPrefs.GetString(Holder.SnapTest));
		Assert.Equal("Customize", Application.loadedLevelName);
		// Clears the flag the share just set before the second SnapShot visit.
		PlayerPrefs.DeleteKey(Holder.SnapTest);
		view = new GalleryScene("SnapShot");
		// backToShare empties the queued images and still returns to LastLevel.
		view.gallery.backToShare();
		EngineHost.Frame();
		Assert.Empty(TheHolder().ImageList);
		Assert.Equal("Customize", Application.loadedLevelName);
		Assert.Empty(EngineHost.Exceptions);
	}

	static int[] Loaded(GalleryScene view)
	{
		// Indices of the cells whose thumbnail sprite is loaded, counting hidden cells too.
		return Enumerable.Range(0, view.Cells.Length).Where(i => view.Cells[i].image.sprite != null).ToArray();
	}

	[Fact]
	public void OnScrollLoadsTheThumbnailsAroundTheVisibleCells()
	{
		Harness.Reset();
		Assert.Equal("Home", Harness.StartAs(Harness.RepEmail, Harness.RepPasscode));
		for (int i = 0; i < 3; i++)
			Save("LTX");

		// Fewer cells than the buffer: all of them stay loaded wherever the list is scrolled.
		GalleryScene view = new GalleryScene(Holder.ImageGallery);
		Assert.Equal(new[] { 0, 1, 2 }, Loaded(view));
		view.scrollbar.value = 0f;
		view.scrollbar.value = 1f;
		Assert.Equal(new[] { 0, 1, 2 }, Loaded(view));

		// More: the window (8 cells of buffer around the 4 visible) follows the scrollbar, top at 1.
		for (int i = 0; i < 11; i++)
			Save("ADX");
		// Rebuilt so the gallery lists all 14 photos.
		view = new GalleryScene(Holder.ImageGallery);
		// At the top, cells 0 to 11 are loaded: 4 visible plus 8 of buffer. At the bottom the
		// window shifts to 2 to 13, and at 0.5 it covers all 14.
		Assert.Equal(Enumerable.Range(0, 12), Loaded(view));
		view.scrollbar.value = 0f;
		Assert.Equal(Enumerable.Range(2, 12), Loaded(view));
		view.scrollbar.value = 0.5f;
		Assert.Equal(Enumerable.Range(0, 14), Loaded(view));
		view.scrollbar.value = 1f;
		Assert.Equal(Enumerable.Range(0, 12), Loaded(view));
		// Cell 13 is unloaded at the top but still shows its date text.
		Assert.True(view.Cells[13].GetComponentInChildren<Text>().text.Length > 0);
		Assert.Empty(EngineHost.Exceptions);
	}
}
