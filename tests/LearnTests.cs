/*
 * Drives the "Learn" level against a rep who has synced on a fresh install. OpenLearn builds the
 * level's object tree by hand, wires its buttons, toggles and fields through EngineHost.SetField,
 * makes one row the prefab the list copies, then activates the root and runs a frame. Every test
 * calls OpenLearn first, so each one starts from Harness.Reset and the rep's saved log-in. The
 * tests check the listed sheets and their copied files, switching into and out of select mode, the
 * view intent a row tap starts, and sharing followed by going back to Home.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The toggle's inspector entry calls SelectBehavior.OnValueChanged() without the value; as a
// delegate on the component it follows the row into each copy Instantiate makes.
public static class SelectBehaviorWiring
{
	public static void OnToggle(this SelectBehavior select, bool isOn) { select.OnValueChanged(); }
}

public class LearnTests
{
	/// <summary>
	/// Handles kept from OpenLearn, so each test can press the buttons and read the share panel
	/// without searching the tree again.
	/// </summary>
	LearnBehavior learn;
	GameObject selectButton, cancelButton, content, footer;
	Button shareButton;
	Animator shareAnimator;
	Text sellSheetText;

	// A synced rep on a fresh install opens the "Learn" level, built as its scene holds it.
	void OpenLearn()
	{
		Harness.Reset();
		Assert.Equal("Home", Harness.StartAs(Harness.RepEmail, Harness.RepPasscode));
		Application.LoadLevel("Learn");

		// The row stays active and becomes the prefab. Only its Toggle child starts inactive, so a
		// row first shows its open button and no check box, which the select test asserts before
		// pressing Select.
		GameObject row = Make("PDFEntry", null);
		PDFEntryBehavior entry = row.AddComponent<PDFEntryBehavior>();
		Image cover = Make("Cover", row).AddComponent<Image>();
		Text title = Make("Title", row).AddComponent<Text>();
		GameObject toggleObject = Make("Toggle", row);
		toggleObject.SetActive(false);
		SelectBehavior select = toggleObject.AddComponent<SelectBehavior>();
		toggleObject.GetComponent<Toggle>().onValueChanged.AddListener(select.OnToggle);
		EngineHost.SetField(select, "isOffGraphic", Make("OffGraphic", toggleObject));
		Button open = Make("OpenButton", row).AddComponent<Button>();
		open.onClick.AddListener(entry.OnClicked);
		EngineHost.SetField(entry, "toggleComponent", toggleObject.GetComponent<Toggle>());
		EngineHost.SetField(entry, "buttonComponent", open);
		EngineHost.SetField(entry, "cover", cover);
		EngineHost.SetField(entry, "titleField", title);
		// The row becomes the prefab only after every field and listener on it is set, so each
		// copy the list makes carries the same wiring.
		EngineHost.MakePrefab(row);

		// The root is deactivated before LearnBehavior is added, so none of its start-up code runs
		// before the SetField calls below.
		GameObject root = Make("Learn", null);
		root.SetActive(false);
		learn = root.AddComponent<LearnBehavior>();
		selectButton = Make("SelectButton", root);
		selectButton.AddComponent<Button>().onClick.AddListener(learn.Select);
		cancelButton = Make("CancelButton", root);
		cancelButton.AddComponent<Button>().onClick.AddListener(learn.Cancel);
		// The cancel button and, further down, the share button start hidden. Select mode shows
		// them and Cancel hides them again.
		cancelButton.SetActive(false);
		GameObject listObject = Make("List", root);
		ListBehavior list = listObject.AddComponent<ListBehavior>();
		content = Make("Content", listObject);
		EngineHost.SetField(list, "prefab", row);
		EngineHost.SetField(list, "content", content.transform);
		footer = Make("Footer", listObject);
		footer.AddComponent<FooterBehavior>();
		shareButton = Make("ShareButton", footer).AddComponent<Button>();
		shareButton.onClick.AddListener(learn.clickShareButton);
		shareButton.gameObject.SetActive(false);

		GameObject panel = Make("SharePanel", root);
		shareAnimator = panel.AddComponent<Animator>();
		ShareControl share = panel.AddComponent<ShareControl>();
		foreach (string field in new[] { "senderText", "photoCountText", "sellSheetCountText", "errorText" })
			EngineHost.SetField(share, field, Make(field, panel).AddComponent<Text>());
		// Kept so the share test can read the count ShareControl writes, for example "Sell
		// Sheet(2)" after two sheets are picked.
		sellSheetText = panel.transform.Find("sellSheetCountText").GetComponent<Text>();
		EngineHost.SetField(share, "notesField", Make("Notes", panel).AddComponent<InputField>());
		EngineHost.SetField(learn, "list", list);
		EngineHost.SetField(learn, "selectButton", selectButton);
		EngineHost.SetField(learn, "cancelButton", cancelButton);
		EngineHost.SetField(learn, "shareAnimator", shareAnimator);
		EngineHost.SetField(learn, "shareControl", share);

		// Activating the root only after every field is set, then running one frame, lets the
		// components start up against a fully wired scene.
		root.SetActive(true);
		EngineHost.Frame();
	}

	/// <summary>
	/// Unlike Harness.SceneObject, this leaves objects active. Only the root's explicit
	/// SetActive(false) holds the tree back.
	/// </summary>
	static GameObject Make(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent.transform);
		return go;
	}

	PDFEntryBehavior Row(string title)
	{
		// Matches a row by its first active Text, which is the Title child because Cover carries
		// an Image. Single throws if a title is missing or appears twice.
		return content.GetComponentsInChildren<PDFEntryBehavior>().Single(r => r.GetComponentInChildren<Text>().text == title);
	}

	/// <summary>
	/// The per-user folder the default sheets are copied into: DataPath, then the rep's email, then
	/// "PDFs".
	/// </summary>
	static string UserPDFs { get { return Path.Combine(Harness.DataPath, Harness.RepEmail, "PDFs"); } }

	[Fact]
	public void LearnListsEverySheetWithAThumbnailAndCopiesTheDefaultPDFs()
	{
		OpenLearn();

		Assert.Empty(EngineHost.Exceptions);
		// The expected list comes from AssetManager itself, and its IDs are also pinned, so adding
		// or removing a sheet fails here rather than passing unnoticed.
		var expected = AssetManager.Instance.GetPDFList().OrderBy(p => p.pdfID).ToList();
		Assert.Equal(new[] { 1, 2, 8, 9, 10, 11 }, expected.Select(p => p.pdfID));
		PDFEntryBehavior[] rows = content.GetComponentsInChildren<PDFEntryBehavior>();
		// Row IDs are sorted before comparing, so the order in which the list instantiates rows
		// does not matter.
		Assert.Equal(expected.Select(p => p.pdfID), rows.Select(r => r.GetEntry().Id).OrderBy(id => id));
		foreach (PDFEntryBehavior row in rows)
		{
			PDFEntry entry = row.GetEntry();
			PDFModel model = expected.Single(p => p.pdfID == entry.Id);
			Assert.Equal(model.name, entry.name);
			// Same, not Equal: the row must show the very texture AssetManager hands out, not a
			// copy.
			Assert.Same(AssetManager.Instance.GetPDFThumbnail(model), entry.cover.texture);
			Assert.True(File.Exists(entry.location), entry.location);
		}
		// Sheets live in two places. "Foam Soap Guide" sits directly in the rep's folder, while
		// the defaults checked below sit in its PDFs subfolder.
		Assert.Equal(Path.Combine(Harness.DataPath, Harness.RepEmail, "FoamSoapGuide.pdf"), Row("Foam Soap Guide").GetEntry().location);

		// The default sheets were copied into the user's new PDFs folder, as shipped.
		foreach (string name in new[] { "StoreInformation", "GeneralCare" })
			Assert.Equal(File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "TelnonoPDFs", name + ".pdf")),
				File.ReadAllBytes(Path.Combine(UserPDFs, name + ".pdf")));
		Assert.Equal(Path.Combine(UserPDFs, "StoreInformation.pdf"), Row("Store Information").GetEntry().location);
	}

	[Fact]
	public void SelectAndCancelSwitchTheRowsAndFooterToSelectMode()
	{
		OpenLearn();
		PDFEntryBehavior row = Row("Foam Soap Guide");
		// Passing true includes inactive children, because the toggle is still hidden outside
		// select mode.
		Toggle toggle = row.GetComponentsInChildren<Toggle>(true).Single();
		GameObject offGraphic = toggle.transform.Find("OffGraphic").gameObject;
		Assert.False(toggle.gameObject.activeSelf);
		Assert.False(footer.GetComponent<Image>().enabled);

		selectButton.GetComponent<Button>().onClick.Invoke();
		EngineHost.Frame();
		Assert.False(selectButton.activeSelf);
		Assert.True(cancelButton.activeSelf);
		// GetComponentsInChildren without true counts only active objects. In select mode each row
		// must show one Toggle and no open Button, and Cancel must reverse both.
		Assert.All(content.GetComponentsInChildren<PDFEntryBehavior>(), r => { Assert.Single(r.GetComponentsInChildren<Toggle>()); Assert.Empty(r.GetComponentsInChildren<Button>()); });
		Assert.True(footer.GetComponent<Image>().enabled);
		Assert.True(shareButton.gameObject.activeSelf);
		Assert.True(offGraphic.activeSelf);
		// Setting isOn fires onValueChanged, which OnToggle forwards, so the off graphic hides
		// when checked and reappears when unchecked.
		toggle.isOn = true;
		Assert.False(offGraphic.activeSelf);
		toggle.isOn = false;
		Assert.True(offGraphic.activeSelf);

		cancelButton.GetComponent<Button>().onClick.Invoke();
		EngineHost.Frame();
		Assert.True(selectButton.activeSelf);
		Assert.False(cancelButton.activeSelf);
		Assert.All(content.GetComponentsInChildren<PDFEntryBehavior>(), r => { Assert.Empty(r.GetComponentsInChildren<Toggle>()); Assert.Single(r.GetComponentsInChildren<Button>()); });
		Assert.False(footer.GetComponent<Image>().enabled);
		Assert.False(shareButton.gameObject.activeSelf);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The last intent started: its action, its URI's text and its type.
	static (string action, string uri, string type) StartedIntent()
	{
		// As AndroidJavaObject is used here, Calls holds the recorded calls, args holds an
		// object's constructor arguments (the intent's action, then its Uri) and calls holds the
		// calls made on that object.
		AndroidJavaObject intent = (AndroidJavaObject)AndroidJavaObject.Calls.Last(c => c.member == "startActivity").args[0];
		AndroidJavaObject uri = (AndroidJavaObject)intent.args[1];
		Assert.Equal("android.net.Uri.parse", uri.className);
		var setData = intent.calls.Single(c => c.member == "setDataAndType");
		// The Uri passed to setDataAndType must be the same parsed object the intent was built
		// with.
		Assert.Same(uri, setData.args[0]);
		return ((string)intent.args[0], (string)uri.args[0], (string)setData.args[1]);
	}

	[Fact]
	public void TappingARowStartsTheViewIntentForItsPDF()
	{
		OpenLearn();

		foreach (string title in new[] { "Foam Soap Guide", "Store Information" })
		{
			PDFEntryBehavior row = Row(title);
			row.GetComponentsInChildren<Button>().Single().onClick.Invoke();
			var intent = StartedIntent();
			Assert.Equal("android.intent.action.VIEW", intent.action);
			Assert.Equal("application/pdf", intent.type);
			Assert.Equal("file://" + row.GetEntry().location, intent.uri);
			Assert.True(File.Exists(intent.uri.Substring("file://".Length)), intent.uri);
		}
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ShareQueuesTheSelectedSheetsAndBackGoesHome()
	{
		OpenLearn();
		selectButton.GetComponent<Button>().onClick.Invoke();
		EngineHost.Frame();
		foreach (string title in new[] { "Globe Clean Sell Sheet", "General Care" })
			Row(title).GetComponentsInChildren<Toggle>().Single().isOn = true;

		shareButton.onClick.Invoke();
		Holder holder = GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>();
		// Compared as sorted sets, since the order the queue takes depends on the rows.
		Assert.Equal(new[] { 10, 2 }.OrderBy(i => i), holder.PDFList.OrderBy(i => i));
		// pdfUrlList must follow PDFList in the same order: ID 2 maps to the copied
		// GeneralCare.pdf and ID 10 to GlobeSellSheet.pdf in the rep's folder.
		Assert.Equal(holder.PDFList.Select(id => id == 2 ? Path.Combine(UserPDFs, "GeneralCare.pdf") : Path.Combine(Harness.DataPath, Harness.RepEmail, "GlobeSellSheet.pdf")), holder.pdfUrlList);
		Assert.Equal("Sell Sheet(2)", sellSheetText.text);
		Assert.Equal(new[] { "Share" }, shareAnimator.firedTriggers);

		// The cover is captured before leaving. After OnBack, Unity's overloaded == reports
		// destroyed objects as null, which is why these checks use == null rather than
		// Assert.Null.
		Texture2D cover = Row("General Care").GetEntry().cover.texture;
		learn.OnBack();
		EngineHost.Frame();
		Assert.True(cover == null);
		Assert.All(CacheManager.Instance.PDFManager.Pdfs, p => Assert.True(p.loadedPdfThumbnail == null));
		Assert.Equal("Home", Application.loadedLevelName);
		Assert.True(learn == null);
		Assert.Empty(EngineHost.Exceptions);
	}
}
