/*
 * Tests the sharing flow through the harness: the share panel, pushing shares to the server, the
 * capture-to-share path into Customize, the share history scene, and ShareModel and
 * AssetManager.Share rules. Helpers build scene objects in code, keep each root inactive while
 * private fields are set by EngineHost.SetField or filled by Wire, then activate it and run a
 * frame. State passes between screens through the tagged Holder's lists, which queue photos, sell
 * sheets and recipients, and through CacheManager's ShareManager, which keeps recent shares and a
 * push buffer. Each fact starts from Harness.Reset, and most end by asserting that EngineHost
 * recorded no exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Kind = ShareModel.ShareType;

public class ShareTests
{
	// The share panel as its scenes hold it: a first recipient row shown and nine that AddRecipient
	// reveals, the sell-sheet menu with its cell template, the counts' texts.
	class Panel
	{
		public ShareControl control;
		public AddRecipient adder;
		public SellSheetMenu menu;
		/// <summary>
		/// Set from the first row array BuildPanel makes, which is the "E" kind because "E" comes
		/// first in its loop.
		/// </summary>
		public InputField[] emails;
		public Button add;
		public Text photos, sheets, error;
	}

	/// <summary>
	/// Non-public is included so Get and Wire reach private serialized fields as well as public
	/// ones.
	/// </summary>
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	/// <summary>
	/// Looked up by tag on every access, so after a level load or a new install it returns
	/// whichever Holder is current.
	/// </summary>
	static Holder Holder { get { return GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>(); } }
	/// <summary>
	/// GetField with these flags searches the runtime type and its bases but skips private fields
	/// declared on a base class; an unknown name gives a null FieldInfo and so a
	/// NullReferenceException.
	/// </summary>
	static T Get<T>(object target, string field) { return (T)target.GetType().GetField(field, Fields).GetValue(target); }
	/// <summary>
	/// Invokes the button's listeners directly, whether or not the button is interactable.
	/// </summary>
	static void Tap(Component c) { c.GetComponent<Button>().onClick.Invoke(); }

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go.AddComponent<T>();
	}

	// Gives each unset object field of a component a fresh object of its own, as the scene's wiring would.
	static void Wire(Component target)
	{
		// Walks from the runtime type up to, but not including, MonoBehaviour; DeclaredOnly per
		// level picks up private base-class fields that Get cannot see. The target must derive
		// from MonoBehaviour, or the walk passes the top of the hierarchy and fails on a null
		// type.
		for (Type t = target.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
			{
				// Fields set beforehand are kept, so explicit wiring must come before Wire;
				// non-Unity fields such as strings and lists are left alone.
				if (f.GetValue(target) != null || !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)) continue;
				// Textures get a 2×2 texture, GameObjects a new child named after the field,
				// components a child with that component type added; other Unity object types such
				// as materials stay null.
				if (f.FieldType == typeof(Texture2D)) f.SetValue(target, new Texture2D(2, 2));
				else if (f.FieldType == typeof(GameObject)) f.SetValue(target, Child<Transform>(target.gameObject, f.Name).gameObject);
				else if (typeof(Component).IsAssignableFrom(f.FieldType)) f.SetValue(target, Child<Transform>(target.gameObject, f.Name).gameObject.AddComponent(f.FieldType));
			}
	}

	static Panel BuildPanel(GameObject parent = null)
	{
		Panel p = new Panel();
		GameObject root = new GameObject("SharePanel");
		// Kept inactive so AddRecipient and ShareControl wake only at the end, once every field is
		// set.
		root.SetActive(false);
		if (parent != null) root.transform.SetParent(parent.transform);
		p.adder = root.AddComponent<AddRecipient>();
		p.control = root.AddComponent<ShareControl>();
		// Each kind gets ten rows: row 0 stays visible and rows 1 to 9 are hidden. The adder
		// receives only those nine, which it reveals one at a time, while the control gets all ten
		// so it reads every row.
		foreach (string kind in new[] { "E", "F", "L" })
		{
			InputField[] rows = Enumerable.Range(0, 10).Select(i => Child<InputField>(root, kind + i)).ToArray();
			foreach (InputField row in rows.Skip(1)) row.gameObject.SetActive(false);
			EngineHost.SetField(p.adder, "inputFields" + kind, rows.Skip(1).ToArray());
			EngineHost.SetField(p.control, kind == "E" ? "emailFields" : kind == "F" ? "firstNameFields" : "lastNameFields", rows);
			p.emails = p.emails ?? rows;
		}
		p.add = Child<Button>(root, "AddRecipient");
		// The label is what AddRecipient greys once all rows are shown, as the first test checks
		// with the gray colour.
		Child<Text>(p.add.gameObject, "Label");
		EngineHost.SetField(p.adder, "AddRec", p.add);
		// Runs after the row arrays are set so it keeps them; the three count and error texts it
		// creates are read back just below.
		Wire(p.control);
		p.photos = Get<Text>(p.control, "photoCountText");
		p.sheets = Get<Text>(p.control, "sellSheetCountText");
		p.error = Get<Text>(p.control, "errorText");

		// Built outside the panel and made a prefab; the menu fills sellSheetListTransform with
		// copies, one per sell sheet.
		GameObject cell = new GameObject("SellSheetCell");
		SellSheetCell template = cell.AddComponent<SellSheetCell>();
		template.sellSheetName = Child<Text>(cell, "Name");
		template.toggle = Child<Toggle>(cell, "Toggle");
		p.menu = Child<RectTransform>(root, "SellSheetMenu").gameObject.AddComponent<SellSheetMenu>();
		// The menu's open state shows up as the animator's "IsOpen" bool.
		p.menu.gameObject.AddComponent<Animator>();
		p.menu.sellSheetCell = EngineHost.MakePrefab(cell);
		p.menu.sellSheetListTransform = Child<Transform>(p.menu.gameObject, "List");
		// The menu and the control share one label, so both write the same "Sell Sheet(n)" text.
		p.menu.sellSheetCountText = p.sheets;
		root.SetActive(true);
		return p;
	}

	static void StartRep()
	{
		Harness.Reset();
		// A rep login must land on "Home" before any share test goes on.
		Assert.Equal("Home", Harness.StartAs(Harness.RepEmail, Harness.RepPasscode));
	}

	/// <summary>
	/// The last PDF in GetPDFList whose pdfID is above 7; Last throws if there is none.
	/// </summary>
	static PDFModel SyncedSheet() { return AssetManager.Instance.GetPDFList().Last(x => x.pdfID > 7); }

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
			Assert.Equal(i < 9, p.add.interactable);
		}
		Assert.Equal(Color.gray, p.add.GetComponentInChildren<Text>().color);

		// the menu lists GetPDFList; opening checks what is queued, closing queues, cancelling clears
		var pdfs = AssetManager.Instance.GetPDFList();
		SellSheetCell[] cells = p.menu.sellSheetListTransform.GetComponentsInChildren<SellSheetCell>();
		// The cells must list the same ids in the same order as GetPDFList.
		Assert.Equal(pdfs.Select(x => x.pdfID), cells.Select(c => c.sellSheetId));
		// The first sheet is queued straight into Holder, so opening the menu has to tick its cell
		// from the existing queue.
		Holder.PDFList.Add(pdfs[0].pdfID);
		Holder.pdfUrlList.Add(pdfs[0].pdfUrl);
		p.menu.OpenSellSheetMenu();
		Assert.True(p.menu.GetComponent<Animator>().GetBool("IsOpen") && cells[0].toggle.isOn);
		cells[1].toggle.isOn = true;
		p.menu.CloseSellSheetMenu();
		// With cells 0 and 1 ticked, closing leaves exactly those two URLs in order and the label
		// reads "Sell Sheet(2)".
		Assert.Equal(new[] { pdfs[0].pdfUrl, pdfs[1].pdfUrl }, Holder.pdfUrlList);
		Assert.Equal("Sell Sheet(2)", p.sheets.text);
		p.menu.OpenSellSheetMenu();
		p.menu.cancelShellMenu();
		// Cancelling empties the URL queue and the label drops its count.
		Assert.Empty(Holder.pdfUrlList);
		Assert.Equal("Sell Sheet", p.sheets.text);

		// a photo and a sheet queued, no recipient: an error and nothing sent
		string photo = AssetManager.Instance.SavePhoto(new Texture2D(64, 48), "", "LTX", "White", "Black", "", "Foam");
		Holder.ImageList.Add(photo);
		p.menu.OpenSellSheetMenu();
		cells[1].toggle.isOn = true;
		p.menu.CloseSellSheetMenu();
		// The photo went into Holder directly, so UpdateDisplay is needed to refresh "Photo(1)".
		p.control.UpdateDisplay();
		Assert.Equal("Photo(1) Sell Sheet(1)", p.photos.text + " " + p.sheets.text);
		// Every email row is blank, so sending must show the error and record no share.
		p.control.SendButton_Click();
		Assert.True(p.error.gameObject.activeSelf);
		Assert.Empty(CacheManager.Instance.ShareManager.RecentShares);

		// with recipients: queued in ShareManager, in the recent shares, Holder cleared
		p.emails[0].text = "buyer@store.example";
		p.emails[3].text = "owner@store.example";
		p.control.SendButton_Click();
		Assert.False(p.error.gameObject.activeSelf);
		var shares = CacheManager.Instance.ShareManager.RecentShares;
		// The sell sheet share comes first in RecentShares and the photo share second.
		Assert.Equal(pdfs[1].pdfID + " " + photo, shares[0].pdfID + " " + shares[1].uniquePhotoID);
		Assert.All(shares, s => Assert.Equal(new[] { "buyer@store.example", "owner@store.example" }, s.emails));
		Assert.Contains("newMultiShare", CacheManager.Instance.ShareManager.pushBuffer.keys);
		Assert.Empty(Holder.ImageList.Concat(Holder.EmailList));
		// After a send, Holder's lists, PDFList and countnum are all reset.
		Assert.Equal(0, Holder.PDFList.Count + Holder.countnum);
		Assert.Empty(EngineHost.Exceptions);
	}

	// A sell sheet and a new photo shared to two recipients through AssetManager.Share, as the panel sends.
	static string ShareSheetAndPhoto(PDFModel pdf)
	{
		string photo = AssetManager.Instance.SavePhoto(new Texture2D(64, 48), "", "ADX", "Blue", "White", "", "Foam");
		// The email, first-name and last-name lists match by index, one entry per recipient; a
		// non-empty result marks an accepted share.
		Assert.NotEmpty(AssetManager.Instance.Share(new List<string> { pdf.pdfUrl }, new List<int> { pdf.pdfID }, new List<string> { photo }, "Riley", "Rep",
			Harness.RepEmail, new List<string> { "a@store.example", "b@store.example" }, new List<string> { "Al", "Bo" }, new List<string> { "Ash", "Bell" }, "See these"));
		return photo;
	}

	[Fact]
	public void PushedShareIsMailedAndSyncsToANewInstall()
	{
		StartRep();
		PDFModel pdf = SyncedSheet();
		string photo = ShareSheetAndPhoto(pdf);
		ShareManager manager = CacheManager.Instance.ShareManager;

		// Polls frames, with a limit of 2000, until both shares are cached and the push buffer has
		// drained.
		Assert.True(EngineHost.RunUntil(() => manager.cache.Count == 2 && manager.pushBuffer.Count == 0, 2000));
		// Splitting on the marker gives one more piece than it has occurrences: two shares marked
		// sent give three pieces, so the count is 3 − 1 = 2.
		Assert.Equal(2, File.ReadAllText(Path.Combine(CacheManager.GetBaseUserPath(), "RecentShares.cache")).Split("\"SentToServer\":true").Length - 1);
		// The pushed photo gains a screenshot URL, which the mails must then link to.
		string screenshotUrl = CacheManager.Instance.PhotoManager.Photos.Single().screenshotUrl;
		Assert.NotEmpty(screenshotUrl);
		Assert.Equal(new[] { "a@store.example", "b@store.example" }, Harness.Server.Emails.Select(m => m.To));
		Assert.All(Harness.Server.Emails, m => Assert.True(m.Body.Contains(pdf.pdfUrl) && m.Body.Contains(screenshotUrl) && m.Body.Contains("See these")));

		// A fresh install with the same login must get both shares back from the server, with
		// type, ids, photo URL and names intact.
		Harness.NewInstall();
		Assert.Equal("Home", Harness.StartAs(Harness.RepEmail, Harness.RepPasscode));
		var shares = AssetManager.Instance.GetShareList();
		Assert.Equal(2, shares.Count);
		Assert.Contains(shares, s => s.GetShareType() == Kind.PDF && s.pdfID == pdf.pdfID);
		Assert.Contains(shares, s => s.uniquePhotoID == photo && s.photoUrl == screenshotUrl);
		Assert.All(shares, s => Assert.Equal(new[] { "Al", "Bo" }, s.firstNames));

		// a share made while the push waits on the server goes with the next push
		void ShareSheet(string to) { AssetManager.Instance.Share(new List<string> { pdf.pdfUrl }, new List<int> { pdf.pdfID }, new List<string>(), "Riley", "Rep",
			Harness.RepEmail, new List<string> { to }, new List<string> { "Cy" }, new List<string> { "Cole" }, ""); }
		ShareSheet("c@store.example");
		// Waits until a push is in flight, so the next share is made while the server call is
		// still open.
		Assert.True(EngineHost.RunUntil(() => CacheManager.Instance.ShareManager.IsPushingData, 400));
		ShareSheet("d@store.example");
		// The share made during that push must still be mailed, carried by a later push.
		Assert.True(EngineHost.RunUntil(() => Harness.Server.Emails.Any(m => m.To == "d@store.example"), 1000));
		Assert.Empty(EngineHost.Exceptions);
	}

	// The "Customize" level as it loads: CustomizeScene, the menus' managers, a system button, the camera, the panel.
	static CustomizeScene LoadCustomize(out Panel panel)
	{
		Application.LoadLevel("Customize");
		GameObject scene = new GameObject("CustomizeScene");
		// Inactive until wiring is done, so the scene's components wake with their fields in
		// place.
		scene.SetActive(false);
		CustomizeScene customize = scene.AddComponent<CustomizeScene>();
		GameObject menus = Child<Transform>(scene, "MenuController").gameObject;
		SoapListManagerCu soaps = menus.AddComponent<SoapListManagerCu>();
		ColorListManagerCu colors = menus.AddComponent<ColorListManagerCu>();
		PatternListManagerCu patterns = menus.AddComponent<PatternListManagerCu>();
		colors.customizeScene = patterns.customizeScene = customize;
		SystemButtonCu system = Child<SystemButtonCu>(scene, "SystemButton");
		// SystemButtonCu takes GameObjects for the scene, menus and camera, while the list
		// managers take the CustomizeScene component.
		system.customizeScene = scene;
		system.menuController = menus;
		system.camera = Child<CameraController>(scene, "Camera").gameObject;
		panel = BuildPanel(scene);
		// Field names and values alternate, so the loop below steps by two.
		object[] wiring = { "aSystemButton", system, "patternList", patterns, "colorList", colors, "soapList", soaps, "shareControl", panel.control };
		for (int i = 0; i < wiring.Length; i += 2)
			EngineHost.SetField(customize, (string)wiring[i], wiring[i + 1]);
		// Runs after the explicit wiring, which Wire then leaves untouched.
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
		// The share button must move to "SharePreview" within 100.
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "SharePreview", 100));

		// the share preview shows the capture; its share button saves it and goes back
		GameObject preview = new GameObject("PhotoReview");
		preview.SetActive(false);
		PhotoReview review = preview.AddComponent<PhotoReview>();
		GUITexture background = Child<GUITexture>(preview, "Background");
		background.gameObject.AddComponent<BackgroundImageSizeScript>();
		review.backgroundImageGO = background.gameObject;
		preview.SetActive(true);
		EngineHost.Frame();
		// The preview background must show the very texture object the singleton holds, not a
		// copy.
		Assert.Same(SingletonStore<SingletonManager>.Instance.screenshotTexture, background.texture);
		review.SaveButton_Click();
		Assert.Equal("Customize", Application.loadedLevelName);
		string photo = Holder.ImageList.Single();
		// The saved photo keeps the dispenser and formula given in sharePhotoData.
		Assert.Contains(AssetManager.Instance.GetPhotoList(), x => x.uniquePhotoID == photo && x.dispenserName == "LTX" && x.formula == "Foam");
		Assert.Equal(Holder.Success, PlayerPrefs.GetString(Holder.ShareCaptureCheck));
		Assert.Equal(Holder.Success, PlayerPrefs.GetString(Holder.ShareTest));

		// a logged-in user gets the panel showing the photo; the default user the log-in popup
		Panel panel;
		// Logged in as the rep, the panel shows the queued photo, the log-in popup stays hidden
		// and the "Share" trigger fires.
		CustomizeScene customize = LoadCustomize(out panel);
		Assert.Equal("Photo(1)", panel.photos.text);
		Assert.False(Get<Button>(customize, "popupButton").gameObject.activeSelf);
		Assert.Contains("Share", Get<Animator>(customize, "shareAnimator").firedTriggers);
		// After logout the same load shows the popup and leaves the photo count blank.
		CacheManager.Instance.LogoutUser();
		customize = LoadCustomize(out panel);
		Assert.True(Get<Button>(customize, "popupButton").gameObject.activeSelf);
		Assert.Equal("", panel.photos.text);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ShareHistoryListsSelectsEnlargesAndReshares()
	{
		StartRep();
		PDFModel pdf = SyncedSheet();
		string photo = ShareSheetAndPhoto(pdf);

		Application.LoadLevel("ShareHistory");
		GameObject scene = new GameObject("ShareHistory");
		scene.SetActive(false);
		// Template for the gallery's rows, holding the thumbnail, favourite and selection images
		// and the three texts.
		GameObject cell = new GameObject("HistoryElement");
		HistoryElement template = cell.AddComponent<HistoryElement>();
		template.image = Child<Image>(cell, "Image");
		template.favoriteImage = Child<Image>(cell, "Favorite");
		template.selectedImage = Child<Image>(cell, "Selected");
		foreach (string text in new[] { "dateText", "emailText", "notesText" })
			EngineHost.SetField(template, text, Child<Text>(cell, text));
		ShareGallery gallery = Child<ShareGallery>(scene, "Gallery");
		EngineHost.SetField(gallery, "historyElementPrefab", EngineHost.MakePrefab(cell));
		ShareHistoryController history = scene.AddComponent<ShareHistoryController>();
		Panel panel = BuildPanel(scene);
		EngineHost.SetField(history, "galleryController", gallery);
		EngineHost.SetField(history, "shareControl", panel.control);
		EngineHost.SetField(history, "shareImagePrefab", EngineHost.MakePrefab(Child<Image>(scene, "ShareImage").gameObject));
		Wire(gallery);
		Wire(history);
		scene.SetActive(true);
		EngineHost.Frame();

		// the verified shares with their thumbnails, recipients and notes
		Assert.Equal(2, gallery.historyElements.Count);
		Assert.All(gallery.historyElements, e => Assert.NotNull(e.image.sprite));
		// The sheet share has an empty photo id, which is how the two rows are told apart.
		HistoryElement sheet = gallery.historyElements.Single(e => e.uniquePhotoId == "");
		HistoryElement shot = gallery.historyElements.Single(e => e.uniquePhotoId == photo);
		// Both rows come from one Share call, so either one holds the recipients and the notes.
		Assert.Equal("a@store.example, b@store.example See these", Get<Text>(shot, "emailText").text + " " + Get<Text>(sheet, "notesText").text);

		// select mode: icons, taps select, the favourite toggles, the share button queues both kinds
		history.ToggleSelectState();
		Assert.True(Get<GameObject>(history, "shareButton").activeSelf && shot.selectedImage.enabled);
		Tap(sheet);
		Tap(shot);
		// With both rows selected, the first call marks both as favourites; the second, with the
		// same argument, turns the photo row's favourite off.
		gallery.SetFavorite(true);
		Assert.True(sheet.favoriteImage.enabled && shot.favoriteImage.enabled);
		gallery.SetFavorite(true);
		Assert.False(shot.favoriteImage.enabled);
		history.shareButton_Click();
		// Sharing from select mode queues the sheet's URL and id and the photo's id into Holder,
		// and updates the panel's sheet count.
		Assert.Equal(pdf.pdfUrl + " " + photo, Holder.pdfUrlList.Single() + " " + Holder.ImageList.Single());
		Assert.Equal(pdf.pdfID, Holder.PDFList.Single());
		Assert.Equal("Sell Sheet(1)", panel.sheets.text);
		Assert.Contains("Share", Get<Animator>(history, "shareAnimator").firedTriggers);

		// out of select mode a tap enlarges a photo share (not a sheet), and sharing takes that photo
		Holder.Clear();
		history.ToggleSelectState();
		Assert.False(Get<GameObject>(history, "shareButton").activeSelf);
		// Outside select mode a sheet row does not enlarge; a photo row does, and shows its image.
		Tap(sheet);
		Assert.False(history.isEnlarged);
		Tap(shot);
		Assert.True(history.isEnlarged);
		Assert.NotNull(Get<GameObject>(history, "shareEnlargeContent").GetComponentInChildren<Image>().sprite);
		history.shareButton_Click();
		// Sharing while enlarged queues only that photo and no sheet.
		Assert.Equal(new[] { photo }, Holder.ImageList);
		Assert.Empty(Holder.PDFList);
		Tap(Get<Button>(history, "backButton"));
		Assert.Equal(new[] { "Show", "Dismiss" }, Get<Animator>(history, "animator").firedTriggers);
		Assert.Empty(EngineHost.Exceptions);
	}

	static ShareModel Model(string pdfUrl, int pdfID, string photoUrl, string photoID)
	{
		List<string> one = new List<string> { "a@store.example" };
		// One list serves as emails, first names and last names; only the four share parameters
		// vary between models.
		return new ShareModel(-1, "S1", "Riley", "Rep", Harness.RepEmail, one, one, one, "", pdfUrl, pdfID, photoUrl, photoID, "", DateTime.Now);
	}

	static JSONObject Without(ShareModel model, string field, string replacement = null)
	{
		// Serialises the model, drops the field and optionally re-adds it with a bad value, giving
		// an entry with that field missing or broken.
		JSONObject entry = model.ToJson();
		entry.RemoveField(field);
		if (replacement != null) entry.AddField(field, replacement);
		return entry;
	}

	[Fact]
	public void ShareModelTypeAndVerificationRules()
	{
		StartRep();
		PDFModel pdf = SyncedSheet();
		string photo = AssetManager.Instance.SavePhoto(new Texture2D(8, 8));
		ShareManager manager = CacheManager.Instance.ShareManager;
		const string url = "http://gallery.example/gallery/p.png";

		// a sheet has only a PDF URL, a photo only a photo id (and, once pushed, its URL)
		Assert.Equal(new[] { Kind.PDF, Kind.Photo, Kind.Photo, Kind.Invalid, Kind.Invalid, Kind.Invalid }, new[] {
			Model(pdf.pdfUrl, pdf.pdfID, "", ""), Model("", -1, "", photo), Model("", -1, url, photo),
			Model(pdf.pdfUrl, pdf.pdfID, "", photo), Model(pdf.pdfUrl, pdf.pdfID, url, ""), Model("", -1, "", "") }.Select(m => m.GetShareType()));

		// verified when the sheet (by URL or id) or the photo is here; Verify also waits for the photo's push
		ShareModel pending = Model("", -1, null, photo);
		// In order: a known sheet by URL and id, the same sheet by id alone, an unknown sheet, an
		// unknown photo, the pending photo when allowed to wait, its pending flag, a plain Verify
		// of it (false while pending), and a pushed photo.
		Assert.Equal(new[] { true, true, false, false, true, true, false, true }, new[] {
			Model(pdf.pdfUrl, pdf.pdfID, "", "").Verify(), Model("", pdf.pdfID, "", "").VerifyShareModel(),
			Model("http://nowhere.example/x.pdf", 999, "", "").VerifyShareModel(), Model("", -1, "", "no-such-photo").VerifyShareModel(),
			pending.VerifyShareModel(true), pending.IsPendingPhotoPush(), pending.Verify(), Model("", -1, url, photo).Verify() });

		// server entries: every field, a parsable date, and the link that the share's type needs
		ShareModel sheet = Model(pdf.pdfUrl, pdf.pdfID, "", "");
		// In order: a sheet, a photo with its URL, a photo without one, a sheet URL with id −1, an
		// empty share, an unparsable date, a missing photo id and a missing share id; only the
		// first two pass.
		Assert.Equal(new[] { true, true, false, false, false, false, false, false }, new[] {
			sheet.ToJson(), Model("", -1, url, "P1").ToJson(), Model("", -1, "", "P1").ToJson(), Model(pdf.pdfUrl, -1, "", "").ToJson(),
			Model("", -1, "", "").ToJson(), Without(sheet, "DateTimeSent", "not a date"), Without(sheet, "UniquePhotoID"), Without(sheet, "UniqueShareID") }
			.Select(e => manager.ValidateJSONEntry(e, null)));
	}

	[Fact]
	public void AssetManagerShareRefusals()
	{
		StartRep();
		PDFModel pdf = SyncedSheet();
		List<string> urls = new List<string> { pdf.pdfUrl }, none = new List<string>(), to = new List<string> { "a@store.example" };
		List<int> ids = new List<int> { pdf.pdfID };
		AssetManager assets = AssetManager.Instance;

		// Refused in turn: nothing to share, an empty sender email, no recipients, and two URLs
		// for one id.
		Assert.Null(assets.Share(none, new List<int>(), none, "Riley", "Rep", Harness.RepEmail, to, to, to, ""));
		Assert.Null(assets.Share(urls, ids, none, "Riley", "Rep", "", to, to, to, ""));
		Assert.Null(assets.Share(urls, ids, none, "Riley", "Rep", Harness.RepEmail, none, none, none, ""));
		Assert.Null(assets.Share(new List<string> { pdf.pdfUrl, pdf.pdfUrl }, ids, none, "Riley", "Rep", Harness.RepEmail, to, to, to, ""));
		// A refused call must leave no recent share and no push entry behind.
		Assert.Empty(CacheManager.Instance.ShareManager.RecentShares);
		Assert.Equal(0, CacheManager.Instance.ShareManager.pushBuffer.Count);
		Assert.NotNull(assets.Share(urls, ids, none, "Riley", "Rep", Harness.RepEmail, to, to, to, ""));
		Assert.Single(CacheManager.Instance.ShareManager.RecentShares);
	}
}
