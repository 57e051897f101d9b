using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShareTests
{
	// The share panel as its scenes hold it: a first recipient row shown, nine more that AddRecipient
	// reveals, the sell-sheet menu with its cell template, and the counts' texts.
	class Panel
	{
		public ShareControl control;
		public AddRecipient adder;
		public SellSheetMenu menu;
		public InputField[] emails, firstNames, lastNames;
		public Button addButton;
		public Text photos, sheets, error;
	}

	static Holder Holder { get { return GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>(); } }

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go.AddComponent<T>();
	}

	// Gives every unset object field of a component a fresh object, as the scene's wiring would.
	static void Wire(Component target)
	{
		for (Type t = target.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (f.GetValue(target) != null || !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)) continue;
				if (f.FieldType == typeof(Texture2D)) { f.SetValue(target, new Texture2D(2, 2)); continue; }
				GameObject go = new GameObject(f.Name);
				go.transform.SetParent(target.transform);
				if (f.FieldType == typeof(GameObject)) f.SetValue(target, go);
				else if (typeof(Component).IsAssignableFrom(f.FieldType)) f.SetValue(target, go.AddComponent(f.FieldType));
			}
	}

	static InputField[] Rows(GameObject panel, string kind)
	{
		return Enumerable.Range(0, 10).Select(i => {
			InputField field = Child<InputField>(panel, kind + i);
			field.gameObject.SetActive(i == 0);
			return field;
		}).ToArray();
	}

	static Panel BuildPanel(GameObject parent = null)
	{
		Panel p = new Panel();
		GameObject root = new GameObject("SharePanel");
		root.SetActive(false);
		if (parent != null) root.transform.SetParent(parent.transform);
		p.emails = Rows(root, "Email");
		p.firstNames = Rows(root, "First");
		p.lastNames = Rows(root, "Last");
		p.addButton = Child<Button>(root, "AddRecipient");
		Child<Text>(p.addButton.gameObject, "Label");
		p.adder = root.AddComponent<AddRecipient>();
		EngineHost.SetField(p.adder, "inputFieldsE", p.emails.Skip(1).ToArray());
		EngineHost.SetField(p.adder, "inputFieldsF", p.firstNames.Skip(1).ToArray());
		EngineHost.SetField(p.adder, "inputFieldsL", p.lastNames.Skip(1).ToArray());
		EngineHost.SetField(p.adder, "AddRec", p.addButton);

		p.control = root.AddComponent<ShareControl>();
		Wire(p.control);
		EngineHost.SetField(p.control, "emailFields", p.emails);
		EngineHost.SetField(p.control, "firstNameFields", p.firstNames);
		EngineHost.SetField(p.control, "lastNameFields", p.lastNames);
		p.photos = (Text)Get(p.control, "photoCountText");
		p.sheets = (Text)Get(p.control, "sellSheetCountText");
		p.error = (Text)Get(p.control, "errorText");

		GameObject cell = new GameObject("SellSheetCell");
		SellSheetCell template = cell.AddComponent<SellSheetCell>();
		template.sellSheetName = Child<Text>(cell, "Name");
		template.toggle = Child<Toggle>(cell, "Toggle");
		EngineHost.MakePrefab(cell);
		GameObject menuObject = new GameObject("SellSheetMenu");
		menuObject.transform.SetParent(root.transform);
		menuObject.AddComponent<RectTransform>();
		menuObject.AddComponent<Animator>();
		p.menu = menuObject.AddComponent<SellSheetMenu>();
		p.menu.sellSheetCell = cell;
		p.menu.sellSheetListTransform = Child<Transform>(menuObject, "List");
		p.menu.sellSheetCountText = p.sheets;
		root.SetActive(true);
		return p;
	}

	static object Get(object target, string field)
	{
		return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
	}

	static void StartRep()
	{
		Harness.Reset();
		Assert.Equal("Home", Harness.StartAs(Harness.RepEmail, Harness.RepPasscode));
	}

	static SellSheetCell[] Cells(Panel p)
	{
		return p.menu.sellSheetListTransform.GetComponentsInChildren<SellSheetCell>(true);
	}

	[Fact]
	public void SharePanelQueuesRecipientsAndSellSheetsAndSends()
	{
		StartRep();
		Panel p = BuildPanel();
		EngineHost.Frame();

		// nine more rows, one per tap; then the button is off and greyed
		for (int i = 1; i <= 10; i++)
		{
			p.adder.addRecipient();
			Assert.True(p.emails[Math.Min(i, 9)].gameObject.activeSelf);
			Assert.Equal(i < 9, p.addButton.interactable);
		}
		Assert.Equal(9, Holder.countnum);
		Assert.Equal(Color.gray, p.addButton.GetComponentInChildren<Text>().color);

		// the sell-sheet menu lists GetPDFList; opening checks what is queued
		var pdfs = AssetManager.Instance.GetPDFList();
		SellSheetCell[] cells = Cells(p);
		Assert.True(pdfs.Count >= 2);
		Assert.Equal(pdfs.Select(x => x.pdfID), cells.Select(c => c.sellSheetId));
		Holder.PDFList.Add(pdfs[0].pdfID);
		Holder.pdfUrlList.Add(pdfs[0].pdfUrl);
		p.menu.OpenSellSheetMenu();
		Assert.True(p.menu.GetComponent<Animator>().GetBool("IsOpen"));
		Assert.True(cells[0].toggle.isOn);
		cells[1].toggle.isOn = true;
		p.menu.CloseSellSheetMenu();
		Assert.Equal(new[] { pdfs[0].pdfID, pdfs[1].pdfID }, Holder.PDFList);
		Assert.Equal(new[] { pdfs[0].pdfUrl, pdfs[1].pdfUrl }, Holder.pdfUrlList);
		Assert.Equal("Sell Sheet(2)", p.sheets.text);
		p.menu.OpenSellSheetMenu();
		p.menu.cancelShellMenu();
		Assert.Empty(Holder.PDFList);
		Assert.Empty(Holder.pdfUrlList);
		Assert.Equal("Sell Sheet", p.sheets.text);
		Assert.DoesNotContain(cells, c => c.toggle.isOn);

		// a photo and a sheet queued, no recipient: an error and nothing sent
		string photo = AssetManager.Instance.SavePhoto(new Texture2D(64, 48), "", "LTX", "White", "Black", "", "Foam");
		Holder.ImageList.Add(photo);
		p.menu.OpenSellSheetMenu();
		cells[1].toggle.isOn = true;
		p.menu.CloseSellSheetMenu();
		p.control.UpdateDisplay();
		Assert.Equal("Photo(1)", p.photos.text);
		Assert.Equal("Sell Sheet(1)", p.sheets.text);
		p.control.SendButton_Click();
		Assert.True(p.error.gameObject.activeSelf);
		Assert.Empty(CacheManager.Instance.ShareManager.RecentShares);

		// with recipients: queued in ShareManager, in the recent shares, Holder cleared
		p.emails[0].text = "buyer@store.example";
		p.firstNames[0].text = "Bea";
		p.emails[3].text = "owner@store.example";
		p.control.SendButton_Click();
		Assert.False(p.error.gameObject.activeSelf);
		var shares = CacheManager.Instance.ShareManager.RecentShares;
		Assert.Equal(2, shares.Count);
		Assert.Contains(shares, s => s.pdfID == pdfs[1].pdfID && s.GetShareType() == ShareModel.ShareType.PDF);
		Assert.Contains(shares, s => s.uniquePhotoID == photo && s.GetShareType() == ShareModel.ShareType.Photo);
		Assert.All(shares, s => Assert.Equal(new[] { "buyer@store.example", "owner@store.example" }, s.emails));
		Assert.Contains("newMultiShare", CacheManager.Instance.ShareManager.pushBuffer.keys);
		Assert.Empty(Holder.ImageList);
		Assert.Empty(Holder.PDFList);
		Assert.Empty(Holder.EmailList);
		Assert.Equal(0, Holder.countnum);
		Assert.Equal("Photo", p.photos.text);
		Assert.Empty(EngineHost.Exceptions);
	}

	// A sell sheet and a new photo shared to two recipients, as the panel's send does; returns the photo's id.
	static string ShareSheetAndPhoto(PDFModel pdf)
	{
		string photo = AssetManager.Instance.SavePhoto(new Texture2D(64, 48), "", "ADX", "Blue", "White", "", "Foam");
		Assert.False(string.IsNullOrEmpty(AssetManager.Instance.Share(new List<string> { pdf.pdfUrl }, new List<int> { pdf.pdfID }, new List<string> { photo },
			"Riley", "Rep", Harness.RepEmail, new List<string> { "a@store.example", "b@store.example" }, new List<string> { "Al", "Bo" },
			new List<string> { "Ash", "Bell" }, "See these")));
		return photo;
	}

	static bool AllSharesSent()
	{
		JSONObject cache = CacheManager.Instance.ShareManager.cache;
		return cache.Count == 2 && cache.list.All(e => JSONObject.TryGetFieldBool(e, "SentToServer"));
	}

	[Fact]
	public void PushedShareIsMailedAndSyncsToANewInstall()
	{
		StartRep();
		PDFModel pdf = AssetManager.Instance.GetPDFList().Last(x => x.pdfID > 7);
		string photo = ShareSheetAndPhoto(pdf);

		Assert.True(EngineHost.RunUntil(AllSharesSent, 2000));
		Assert.True(EngineHost.RunUntil(() => CacheManager.Instance.ShareManager.pushBuffer.Count == 0, 50));
		string saved = File.ReadAllText(Path.Combine(CacheManager.GetBaseUserPath(), "RecentShares.cache"));
		Assert.Contains("\"SentToServer\":true", saved);
		string screenshotUrl = CacheManager.Instance.PhotoManager.Photos.Single().screenshotUrl;
		Assert.False(string.IsNullOrEmpty(screenshotUrl));
		foreach (string to in new[] { "a@store.example", "b@store.example" })
		{
			var mail = Harness.Server.Emails.Single(m => m.To == to);
			Assert.Contains(pdf.pdfUrl, mail.Body);
			Assert.Contains(screenshotUrl, mail.Body);
			Assert.Contains("See these", mail.Body);
		}

		Harness.NewInstall();
		Assert.Equal("Home", Harness.StartAs(Harness.RepEmail, Harness.RepPasscode));
		var shares = AssetManager.Instance.GetShareList();
		Assert.Equal(2, shares.Count);
		Assert.Contains(shares, s => s.GetShareType() == ShareModel.ShareType.PDF && s.pdfID == pdf.pdfID);
		Assert.Contains(shares, s => s.GetShareType() == ShareModel.ShareType.Photo && s.uniquePhotoID == photo && s.photoUrl == screenshotUrl);
		Assert.All(shares, s => Assert.Equal(new[] { "Al", "Bo" }, s.firstNames));
		Assert.Empty(EngineHost.Exceptions);
	}

	// The "Customize" level as it loads: CustomizeScene, the menus' managers, a system button, the
	// camera and the share panel; returns the scene and its panel.
	static CustomizeScene LoadCustomize(out Panel panel)
	{
		Application.LoadLevel("Customize");
		GameObject scene = new GameObject("CustomizeScene");
		scene.SetActive(false);
		CustomizeScene customize = scene.AddComponent<CustomizeScene>();
		GameObject menus = Child<Transform>(scene, "MenuController").gameObject;
		SoapListManagerCu soaps = menus.AddComponent<SoapListManagerCu>();
		ColorListManagerCu colors = menus.AddComponent<ColorListManagerCu>();
		PatternListManagerCu patterns = menus.AddComponent<PatternListManagerCu>();
		colors.customizeScene = patterns.customizeScene = customize;
		SystemButtonCu system = Child<SystemButtonCu>(scene, "SystemButton");
		system.customizeScene = scene;
		system.menuController = menus;
		system.camera = Child<CameraController>(scene, "Camera").gameObject;
		panel = BuildPanel(scene);
		EngineHost.SetField(customize, "aSystemButton", system);
		EngineHost.SetField(customize, "patternList", patterns);
		EngineHost.SetField(customize, "colorList", colors);
		EngineHost.SetField(customize, "soapList", soaps);
		EngineHost.SetField(customize, "shareControl", panel.control);
		foreach (Component c in new Component[] { customize, soaps, colors, patterns, system })
			Wire(c);
		scene.SetActive(true);
		EngineHost.Frame();
		return customize;
	}

	[Fact]
	public void CaptureToShareOpensTheSharePanelOnCustomize()
	{
		StartRep();
		Application.LoadLevel("Customize");
		Holder.sharePhotoData = new SharePhotoData("LTX", "White", "Black", "Stripes", "Foam");
		ScreenshotCaptureControllerCu capture = new GameObject("Capture").AddComponent<ScreenshotCaptureControllerCu>();
		capture.screenshotName = "Screenshot.png";
		capture.ShareButton_Click();
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "SharePreview", 100));

		// the share preview shows the capture; its share button saves it and goes back
		GameObject preview = new GameObject("PhotoReview");
		preview.SetActive(false);
		PhotoReview review = preview.AddComponent<PhotoReview>();
		GUITexture background = Child<GUITexture>(preview, "Background");
		review.backgroundImageGO = background.gameObject;
		background.gameObject.AddComponent<BackgroundImageSizeScript>();
		preview.SetActive(true);
		EngineHost.Frame();
		Assert.Same(SingletonStore<SingletonManager>.Instance.screenshotTexture, background.texture);
		review.SaveButton_Click();
		Assert.Equal("Customize", Application.loadedLevelName);
		string photo = Holder.ImageList.Single();
		Assert.Contains(AssetManager.Instance.GetPhotoList(), x => x.uniquePhotoID == photo && x.dispenserName == "LTX" && x.formula == "Foam");
		Assert.Equal(Holder.Success, PlayerPrefs.GetString(Holder.ShareCaptureCheck));
		Assert.Equal(Holder.Success, PlayerPrefs.GetString(Holder.ShareTest));

		// a logged-in user gets the panel with the photo queued
		Panel panel;
		CustomizeScene customize = LoadCustomize(out panel);
		Assert.Equal("Photo(1)", panel.photos.text);
		Assert.False(((Button)Get(customize, "popupButton")).gameObject.activeSelf);
		Assert.Contains("Share", ((Animator)Get(customize, "shareAnimator")).firedTriggers);

		// the default user gets the log-in popup
		CacheManager.Instance.LogoutUser();
		customize = LoadCustomize(out panel);
		Assert.True(((Button)Get(customize, "popupButton")).gameObject.activeSelf);
		Assert.Equal("", panel.photos.text);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ShareHistoryListsSelectsEnlargesAndReshares()
	{
		StartRep();
		PDFModel pdf = AssetManager.Instance.GetPDFList().Last(x => x.pdfID > 7);
		string photo = ShareSheetAndPhoto(pdf);

		Application.LoadLevel("ShareHistory");
		GameObject scene = new GameObject("ShareHistory");
		scene.SetActive(false);
		GameObject cell = new GameObject("HistoryElement");
		HistoryElement template = cell.AddComponent<HistoryElement>();
		template.image = Child<Image>(cell, "Image");
		template.favoriteImage = Child<Image>(cell, "Favorite");
		template.selectedImage = Child<Image>(cell, "Selected");
		foreach (string text in new[] { "dateText", "emailText", "notesText" })
			EngineHost.SetField(template, text, Child<Text>(cell, text));
		GameObject enlarged = new GameObject("ShareImage");
		enlarged.AddComponent<Image>();
		ShareGallery gallery = Child<ShareGallery>(scene, "Gallery");
		EngineHost.SetField(gallery, "historyElementPrefab", EngineHost.MakePrefab(cell));
		ShareHistoryController history = scene.AddComponent<ShareHistoryController>();
		Panel panel = BuildPanel(scene);
		EngineHost.SetField(history, "galleryController", gallery);
		EngineHost.SetField(history, "shareControl", panel.control);
		EngineHost.SetField(history, "shareImagePrefab", EngineHost.MakePrefab(enlarged));
		Wire(gallery);
		Wire(history);
		scene.SetActive(true);
		EngineHost.Frame();

		// the verified shares with their thumbnails, recipients and notes
		Assert.Equal(2, gallery.historyElements.Count);
		Assert.All(gallery.historyElements, e => Assert.NotNull(e.image.sprite));
		HistoryElement sheet = gallery.historyElements.Single(e => e.uniquePhotoId == "");
		HistoryElement shot = gallery.historyElements.Single(e => e.uniquePhotoId == photo);
		Assert.Equal(pdf.pdfID, sheet.pdfId);
		Assert.Equal("a@store.example, b@store.example", ((Text)Get(shot, "emailText")).text);
		Assert.Equal("See these", ((Text)Get(sheet, "notesText")).text);

		// select mode: icons, taps select, the favourite toggles, the share button queues both kinds
		history.ToggleSelectState();
		Assert.Equal("Cancel", ((Text)Get(history, "selectButtonText")).text);
		Assert.True(((GameObject)Get(history, "shareButton")).activeSelf);
		Assert.All(gallery.historyElements, e => Assert.True(e.selectedImage.enabled));
		sheet.GetComponent<Button>().onClick.Invoke();
		shot.GetComponent<Button>().onClick.Invoke();
		Assert.True(sheet.isSelected && shot.isSelected);
		gallery.SetFavorite(true);
		Assert.True(sheet.favoriteImage.enabled && shot.favoriteImage.enabled);
		gallery.SetFavorite(true);
		Assert.False(sheet.favoriteImage.enabled || shot.favoriteImage.enabled);
		history.shareButton_Click();
		Assert.Equal(new[] { pdf.pdfID }, Holder.PDFList);
		Assert.Equal(new[] { pdf.pdfUrl }, Holder.pdfUrlList);
		Assert.Equal(new[] { photo }, Holder.ImageList);
		Assert.Equal("Sell Sheet(1)", panel.sheets.text);
		Assert.Contains("Share", ((Animator)Get(history, "shareAnimator")).firedTriggers);

		// out of select mode a tap enlarges a photo share (not a sheet); sharing then takes that photo
		Holder.Clear();
		history.ToggleSelectState();
		Assert.False(((GameObject)Get(history, "shareButton")).activeSelf);
		sheet.GetComponent<Button>().onClick.Invoke();
		Assert.False(history.isEnlarged);
		shot.GetComponent<Button>().onClick.Invoke();
		Assert.True(history.isEnlarged);
		Assert.NotNull(((GameObject)Get(history, "shareEnlargeContent")).GetComponentInChildren<Image>().sprite);
		history.shareButton_Click();
		Assert.Equal(new[] { photo }, Holder.ImageList);
		Assert.Empty(Holder.PDFList);
		Button back = (Button)Get(history, "backButton");
		back.onClick.Invoke();
		Assert.False(history.isEnlarged);
		Assert.Equal(new[] { "Show", "Dismiss" }, ((Animator)Get(history, "animator")).firedTriggers);
		back.onClick.Invoke();
		Assert.Contains("Dismiss", ((Animator)Get(history, "pageAnimator")).firedTriggers);
		Assert.Empty(EngineHost.Exceptions);
	}
}
