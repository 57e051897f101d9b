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
		EngineHost.MakePrefab(row);

		GameObject root = Make("Learn", null);
		root.SetActive(false);
		learn = root.AddComponent<LearnBehavior>();
		selectButton = Make("SelectButton", root);
		selectButton.AddComponent<Button>().onClick.AddListener(learn.Select);
		cancelButton = Make("CancelButton", root);
		cancelButton.AddComponent<Button>().onClick.AddListener(learn.Cancel);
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
		sellSheetText = panel.transform.Find("sellSheetCountText").GetComponent<Text>();
		EngineHost.SetField(share, "notesField", Make("Notes", panel).AddComponent<InputField>());
		EngineHost.SetField(learn, "list", list);
		EngineHost.SetField(learn, "selectButton", selectButton);
		EngineHost.SetField(learn, "cancelButton", cancelButton);
		EngineHost.SetField(learn, "shareAnimator", shareAnimator);
		EngineHost.SetField(learn, "shareControl", share);

		root.SetActive(true);
		EngineHost.Frame();
	}

	static GameObject Make(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent.transform);
		return go;
	}

	PDFEntryBehavior Row(string title)
	{
		return content.GetComponentsInChildren<PDFEntryBehavior>().Single(r => r.GetComponentInChildren<Text>().text == title);
	}

	static string UserPDFs { get { return Path.Combine(Harness.DataPath, Harness.RepEmail, "PDFs"); } }

	[Fact]
	public void LearnListsEverySheetWithAThumbnailAndCopiesTheDefaultPDFs()
	{
		OpenLearn();

		Assert.Empty(EngineHost.Exceptions);
		var expected = AssetManager.Instance.GetPDFList().OrderBy(p => p.pdfID).ToList();
		Assert.Equal(new[] { 1, 2, 8, 9, 10, 11 }, expected.Select(p => p.pdfID));
		PDFEntryBehavior[] rows = content.GetComponentsInChildren<PDFEntryBehavior>();
		Assert.Equal(expected.Select(p => p.pdfID), rows.Select(r => r.GetEntry().Id).OrderBy(id => id));
		foreach (PDFEntryBehavior row in rows)
		{
			PDFEntry entry = row.GetEntry();
			PDFModel model = expected.Single(p => p.pdfID == entry.Id);
			Assert.Equal(model.name, entry.name);
			Assert.Same(AssetManager.Instance.GetPDFThumbnail(model), entry.cover.texture);
			Assert.True(File.Exists(entry.location), entry.location);
		}
		Assert.Equal(Path.Combine(Harness.DataPath, Harness.RepEmail, "FoamSoapGuide.pdf"), Row("Foam Soap Guide").GetEntry().location);

		// The default sheets were copied into the user's new PDFs folder, as shipped.
		foreach (string name in new[] { "StoreInformation", "GeneralCare" })
			Assert.Equal(File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "TelnonoPDFs", name + ".pdf")),
				File.ReadAllBytes(Path.Combine(UserPDFs, name + ".pdf")));
		Assert.Equal(Path.Combine(UserPDFs, "StoreInformation.pdf"), Row("Store Information").GetEntry().location);
	}
}
