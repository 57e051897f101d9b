using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PhotoTests
{
	// Creates an inactive GameObject as a scene holds it before loading.
	static GameObject Make(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent != null)
			go.transform.SetParent(parent);
		return go;
	}

	static Holder TheHolder()
	{
		return GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>();
	}

	// The customize screen's snap button: captures and runs until "PhotoReview" is loaded.
	static void Snap()
	{
		Application.LoadLevel("Customize");
		GameObject ui = Make("UI");
		ScreenshotCaptureControllerCu capture = Make("Capture").AddComponent<ScreenshotCaptureControllerCu>();
		EngineHost.SetField(capture, "screenshotName", "Screenshot.png");
		EngineHost.SetField(capture, "uiComponents", new[] { ui });
		ui.SetActive(true);
		capture.gameObject.SetActive(true);
		EngineHost.Frame();
		TheHolder().sharePhotoData = new SharePhotoData("LTX", "Black", "White", "Stripes", "Foam");
		capture.ScreenCaptureButton_Click();
		Assert.False(ui.activeSelf);
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "PhotoReview", 100));
	}

	// The "PhotoReview" level as it loads: the background image and the review controller.
	static PhotoReview ReviewScene()
	{
		GameObject background = Make("Background");
		background.AddComponent<GUITexture>();
		background.AddComponent<BackgroundImageSizeScript>();
		PhotoReview review = Make("Review").AddComponent<PhotoReview>();
		EngineHost.SetField(review, "backgroundImageGO", background);
		EngineHost.SetField(review, "uiComponents", new GameObject[0]);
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
		Assert.False(File.Exists(Path.Combine(Harness.DataPath, "Screenshot.png")));
		Assert.Equal("Customize", PlayerPrefs.GetString(Holder.LastLevel));
		Texture2D shot = SingletonStore<SingletonManager>.Instance.screenshotTexture;
		Assert.Equal(Screen.width, shot.width);
		ReviewScene().CancelButton_Click();
		Assert.Equal("Customize", Application.loadedLevelName);
		Assert.Empty(AssetManager.Instance.GetPhotoList());

		Snap();
		PhotoReview review = ReviewScene();
		GUITexture shown = GameObject.Find("Background").GetComponent<GUITexture>();
		shot = SingletonStore<SingletonManager>.Instance.screenshotTexture;
		Assert.Same(shot, shown.texture);
		review.SaveButton_Click();
		Assert.Equal("Customize", Application.loadedLevelName);
		Assert.Equal(Holder.Success, PlayerPrefs.GetString(Holder.ScreenCaptureCheck));
		Assert.Equal(Screen.width / 2, shot.width);
		PhotoModel photo = Assert.Single(AssetManager.Instance.GetPhotoList());
		Assert.Equal(new[] { "LTX", "Black", "White", "Stripes", "Foam" }, new[] { photo.dispenserName, photo.fasciaColor, photo.cabColor, photo.pattern, photo.formula });
		string folder = Path.Combine(Harness.DataPath, Harness.RepEmail);
		Assert.Equal(Screen.width / 2, AssetManager.Instance.GetPhoto(photo.uniquePhotoID).width);
		Assert.True(File.Exists(Path.Combine(folder, photo.filename)));
		Assert.Equal(Screen.width / 4, AssetManager.Instance.GetPhotoThumbnail(photo.uniquePhotoID).width);
		Assert.Empty(EngineHost.Exceptions);
	}

	static PhotoManager Photos { get { return CacheManager.Instance.PhotoManager; } }

	static string Save(string dispenser)
	{
		Texture2D texture = new Texture2D(64, 48);
		texture.SetPixel(3, 4, Color.white);
		return AssetManager.Instance.SavePhoto(texture, "", dispenser, "Black", "White", "None", "Foam");
	}

	static PhotoModel Photo(string uniquePhotoID)
	{
		return AssetManager.Instance.GetPhotoList().FirstOrDefault(p => p.uniquePhotoID == uniquePhotoID);
	}

	// Runs frames until CacheManager.Update's push has sent every buffer.
	static void Push()
	{
		Assert.True(EngineHost.RunUntil(() => !Photos.IsPushingData && Photos.pushBuffer.Count == 0 && Photos.updateBuffer.Count == 0
			&& Photos.deleteBuffer.Count == 0 && Photos.Photos.All(p => p.sentToServer), 1000));
	}

	[Fact]
	public void SavedPhotosReachTheServerAndSyncToANewInstall()
	{
		Harness.Reset();
		Assert.Equal("Home", Harness.StartAs(Harness.RepEmail, Harness.RepPasscode));
		string kept = Save("LTX"), deleted = Save("ADX"), early = Save("FMX-20");
		AssetManager.Instance.FavoritePhoto(Photo(early), true);
		Push();
		Assert.All(AssetManager.Instance.GetPhotoList(), p => Assert.False(string.IsNullOrEmpty(p.screenshotUrl)));
		AssetManager.Instance.FavoritePhoto(Photo(kept), true);
		AssetManager.Instance.DeletePhoto(deleted);
		Push();
		Assert.Empty(EngineHost.Exceptions);

		Harness.NewInstall();
		Assert.Equal("Home", Harness.StartAs(Harness.RepEmail, Harness.RepPasscode));
		Assert.Equal(new[] { early, kept }, AssetManager.Instance.GetPhotoList().Select(p => p.uniquePhotoID).OrderBy(id => id == kept));
		Assert.True(Photo(kept).favorite && Photo(early).favorite);
		Assert.Equal("FMX-20", Photo(early).dispenserName);
		Texture2D synced = AssetManager.Instance.GetPhoto(kept);
		Assert.Equal(64, synced.width);
		Assert.Equal(Color.white, (Color)synced.GetPixel(3, 4));
		Assert.Empty(EngineHost.Exceptions);
	}
}
