/*
 * Builds the Customize level's canvas by hand: four tabs, six menus, twelve renderers, the colour,
 * pattern and soap managers, system buttons and soap toggles. The tests then check how tab clicks
 * open menus, how picks change renderer textures and the Holder's sharePhotoData, and what a later
 * Load restores. Textures are one-pixel Texture2D objects whose names spell model, part and
 * colour, and the assertions compare those names. Load may run several times in one test. Each
 * call loads the level again and rewires everything, and a capture flag set in PlayerPrefs before
 * it decides whether the earlier picks come back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CustomizeTests
{
	/// <summary>
	/// The colour manager is given these two colours, and checkbox colours are compared against
	/// them.
	/// </summary>
	static readonly Color Active = new Color(0, 1, 0), Inactive = Color.gray;

	// The "Customize" scene as it loads, wired as its inspector wires it.
	internal class Scene
	{
		public GameObject root, exampleScreen, patternTab, systemMenu, systemInfoMenu, colorMenu, fmxColorMenu, patternMenu, soapMenu, camera;
		public Toggle[] tabs;
		public Image[] arrows;
		public Button overlay;
		public ColorListManagerCu colors;
		public PatternListManagerCu patterns;
		public Dictionary<string, SystemButtonCu> systems = new Dictionary<string, SystemButtonCu>();
		public Dictionary<string, Toggle> soaps = new Dictionary<string, Toggle>();
		/// <summary>
		/// Renderers are keyed by model plus part, such as LTXCabinet or FMXSoap.
		/// </summary>
		public Dictionary<string, Renderer> r = new Dictionary<string, Renderer>();
		public ColorButtonCu colorButton;
		public Text infoHeader, infoText;
		public Holder holder;

		/// <summary>
		/// Returns null when the renderer's material has no main texture, which the tests use for
		/// "not set yet".
		/// </summary>
		public string Tex(string renderer) { Texture t = r[renderer].material.mainTexture; return t == null ? null : t.name; }
		// Cabinet, fascia, pattern and soap textures of one model.
		public string[] Look(string m) { return new[] { "Cabinet", "Fascia", "Pattern", "Soap" }.Select(p => Tex(m + p)).ToArray(); }
		/// <summary>
		/// Lists the formulas whose toggle object is active, that is, the soaps offered for the
		/// chosen system.
		/// </summary>
		public string[] ShownSoaps() { return soaps.Where(p => p.Value.gameObject.activeSelf).Select(p => p.Key).ToArray(); }
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go;
	}

	/// <summary>
	/// Children are named with the index appended, for example Tab0 to Tab3.
	/// </summary>
	static T[] Many<T>(GameObject parent, string name, int n) where T : Component
	{
		return Enumerable.Range(0, n).Select(i => Child(parent, name + i).AddComponent<T>()).ToArray();
	}

	/// <summary>
	/// Nth turns an index into the word used in the bars' field and method names; Models uses FMX,
	/// while system and soap names use FMX-20.
	/// </summary>
	static readonly string[] Nth = { "One", "Two", "Three", "Four" }, Models = { "LTX", "ADX", "FMX" };

	// Tabs and arrows one to four, each tab wired to its ToggleN_Click.
	static void Tabs(MonoBehaviour bar, Toggle[] tabs, Image[] arrows, bool wire)
	{
		for (int i = 0; i < 4; i++)
		{
			Set(bar, "toggle" + Nth[i], tabs[i], "arrow" + Nth[i], arrows[i]);
			// The click method is found by name, so a bar lacking ToggleN_Click leaves click null,
			// and the listener then fails only when that tab changes.
			System.Reflection.MethodInfo click = bar.GetType().GetMethod("Toggle" + Nth[i] + "_Click");
			if (wire)
				tabs[i].onValueChanged.AddListener(on => click.Invoke(bar, null));
		}
	}

	static Texture[] Textures(params string[] names) { return names.Select(n => (Texture)new Texture2D(1, 1) { name = n }).ToArray(); }

	static Texture[] Colours(string m)
	{
		return Textures(m + "_Cabinet_Black", m + "_Cabinet_White", m + "_Fascia_Red", m + "_Fascia_Blue", m + "_Fascia_Chrome_Black", m + "_Fascia_Chrome_White");
	}

	/// <summary>
	/// Takes name/value pairs; an odd count throws IndexOutOfRangeException on the last name.
	/// </summary>
	static void Set(object target, params object[] fieldsAndValues)
	{
		for (int i = 0; i < fieldsAndValues.Length; i += 2)
			EngineHost.SetField(target, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
	}

	internal static Scene Load()
	{
		Application.LoadLevel("Customize");
		// The Holder is found by tag after the level load; it carries sharePhotoData, fmxCheck and
		// checkmarkIndex, which the tests read.
		Scene s = new Scene { holder = GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>() };
		s.root = new GameObject("Canvas");
		s.root.SetActive(false);
		CustomizeScene cs = s.root.AddComponent<CustomizeScene>();
		s.tabs = Many<Toggle>(s.root, "Tab", 4);
		s.arrows = Many<Image>(s.root, "Arrow", 4);
		Tabs(cs, s.tabs, s.arrows, true);
		s.patternTab = s.tabs[2].gameObject;
		// The gray overlay is wired to DismissMenusButton_Click, so invoking its onClick closes
		// every menu.
		cs.grayOverlayButton = s.overlay = Child(s.root, "GrayOverlay").AddComponent<Button>();
		s.overlay.onClick.AddListener(cs.DismissMenusButton_Click);
		// Each menu is set on CustomizeScene and then read back into the Scene field of the same
		// name, so every name in this list must exist on both classes.
		foreach (string menu in new[] { "systemMenu", "systemInfoMenu", "colorMenu", "fmxColorMenu", "patternMenu", "soapMenu" })
		{
			Set(cs, menu, Child(s.root, menu));
			typeof(Scene).GetField(menu).SetValue(s, typeof(CustomizeScene).GetField(menu).GetValue(cs));
		}
		s.exampleScreen = Child(s.root, "ExampleScreen");
		GameObject soapContent = Child(s.soapMenu, "Content");
		foreach (string m in Models)
			foreach (string part in new[] { "Cabinet", "Fascia", "Pattern", "Soap" })
				s.r[m + part] = Child(s.root, m + part).AddComponent<Renderer>();
		// CustomizeScene gets only the LTX and ADX cabinet and fascia renderers; the FMX renderers
		// reach just the colour and pattern managers and the soap buttons.
		cs.cabinetRendererLTX = s.r["LTXCabinet"]; cs.cabinetRendererADX = s.r["ADXCabinet"];
		cs.fasciaRendererLTX = s.r["LTXFascia"]; cs.fasciaRendererADX = s.r["ADXFascia"];

		s.camera = cs.camera = Child(s.root, "Main Camera");
		ModelTextureControllerCu model = Child(s.root, "LTXModel").AddComponent<ModelTextureControllerCu>();
		Set(model, "cabinet", s.r["LTXCabinet"].material, "fascia", s.r["LTXFascia"].material);
		// The viewpoints line up with dispenserNames by index, so ADX maps to (3, 1, -5) and
		// FMX-20 maps to (6, 1, -5), as the tests expect.
		Set(s.camera.AddComponent<CameraController>(), "dispenserNames", new[] { "LTX", "ADX", "FMX-20" },
			"viewpoints", new[] { new Vector3(0, 1, -5), new Vector3(3, 1, -5), new Vector3(6, 1, -5) },
			"modelControllers", new[] { model }, "colorCombinations", new[] { new ColorCombination() });

		GameObject menuController = Child(s.root, "MenuController");
		ColorListManagerCu colors = s.colors = menuController.AddComponent<ColorListManagerCu>();
		PatternListManagerCu patterns = s.patterns = menuController.AddComponent<PatternListManagerCu>();
		SoapListManagerCu soapList = menuController.AddComponent<SoapListManagerCu>();
		colors.customizeScene = patterns.customizeScene = cs;
		foreach (string m in Models)
		{
			// Each model gets two cabinet colours and four fascia textures, among them a chrome
			// fascia for each cabinet colour, such as LTX_Fascia_Chrome_White.
			Set(colors, "textures" + m, Colours(m), "cabinetRenderer" + m, s.r[m + "Cabinet"], "fasciaRenderer" + m, s.r[m + "Fascia"]);
			Set(patterns, "renderer" + m, s.r[m + "Pattern"]);
		}
		// The colour menu gets two cabinet and three fascia checkboxes and the FMX colour menu
		// gets two; each checkbox has a Check child that serves as its checkmark.
		foreach (var (boxes, marks, menu, n) in new[] { ("cabinetCheckBoxes", "cabinetCheckmarks", s.colorMenu, 2), ("fasciaCheckBoxes", "fasciaCheckmarks", s.colorMenu, 3), ("fmxCheckBoxes", "fmxFasciaCheckmarks", s.fmxColorMenu, 2) })
		{
			Image[] images = Many<Image>(menu, boxes, n);
			Set(colors, boxes, images, marks, images.Select(b => Child(b.gameObject, "Check")).ToArray());
		}
		Set(colors, "activeColor", Active, "inactiveColor", Inactive);
		// LTX has Waves in red, blue and chrome and Dots in red and chrome, ADX has fewer, and FMX
		// has none. The tests expect names such as LTX_Waves_Red after a red fascia.
		patterns.texturesLTX = Textures("LTX_Waves_Red", "LTX_Waves_Blue", "LTX_Waves_Chrome", "LTX_Dots_Red", "LTX_Dots_Chrome");
		patterns.texturesADX = Textures("ADX_Waves_Red", "ADX_Waves_Chrome", "ADX_Dots_Red");
		Set(patterns, "blankTex", new Texture2D(1, 1) { name = "Blank" });
		soapList.soapButtonMenu = soapContent;

		s.infoHeader = Child(s.systemInfoMenu, "Header").AddComponent<Text>();
		s.infoText = Child(s.systemInfoMenu, "Text").AddComponent<Text>();
		foreach (string name in new[] { "LTX", "ADX", "FMX-20" })
		{
			SystemButtonCu b = s.systems[name] = Child(s.systemMenu, name).AddComponent<SystemButtonCu>();
			b.systemName = b.gameObject.AddComponent<Text>();
			b.systemName.text = name + " dispenser";
			b.infoText = "About the " + name;
			b.systemMenu = s.systemMenu; b.systemInfoMenu = s.systemInfoMenu; b.menuController = menuController;
			b.customizeScene = s.root; b.camera = s.camera; b.infoMenuHeader = s.infoHeader;
			// The first button adds the Image to the info menu, and the later buttons find and
			// reuse it.
			b.infoMenuLogo = s.systemInfoMenu.GetComponent<Image>() ?? s.systemInfoMenu.AddComponent<Image>();
			Set(b, "textForInfo", s.infoText, "patternMenu", s.patternTab, "infoLogoSprite", Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
		}
		foreach (string formula in new[] { "LTX Foam", "LTX Lotion", "ADX Foam", "FMX-20 Foam" })
		{
			GameObject go = Child(soapContent, formula);
			SoapButtonCu b = go.AddComponent<SoapButtonCu>();
			// dispenserName is the formula's first word, and the renderer key uses its first three
			// letters, so "FMX-20 Foam" draws on FMXSoap.
			b.dispenserName = formula.Split(' ')[0];
			b.renderer = s.r[b.dispenserName.Substring(0, 3) + "Soap"];
			b.texture = new Texture2D(1, 1) { name = formula };
			b.customizeScene = cs;
			s.soaps[formula] = go.AddComponent<Toggle>();
			// Any change of the toggle, on or off, calls SetTexture.
			s.soaps[formula].onValueChanged.AddListener(on => b.SetTexture());
		}
		s.colorButton = Child(s.colorMenu, "Black").AddComponent<ColorButtonCu>();
		s.colorButton.customizeScene = s.root;
		s.colorButton.menuController = menuController;

		// The LTX button is the scene's aSystemButton.
		Set(cs, "exampleScreen", s.exampleScreen, "aSystemButton", s.systems["LTX"], "patternList", patterns, "colorList", colors,
			"soapList", soapList, "soapContent", soapContent);
		// The default textures are named after their fields so that Look can tell them apart.
		foreach (string f in new[] { "cabinetDefaultTexLTX", "cabinetDefaultTexADX", "fasciaDefaultTexLTX", "fasciaDefaultTexADX" })
			Set(cs, f, new Texture2D(1, 1) { name = f });
		s.root.SetActive(true);
		EngineHost.Frame();
		return s;
	}

	static Scene Start()
	{
		// Start goes through the app's start to Login first, then loads Customize directly rather
		// than navigating to it.
		Harness.Reset();
		Assert.Equal("Login", Harness.Start());
		return Load();
	}

	// Picks a system, colours, a pattern (null: none offered) and a soap as the menu cells' taps do.
	internal static void Dress(Scene s, string system, int cabinet, string cabinetColour, int fascia, string fasciaColour, string pattern, string formula)
	{
		// Picks are made in the order the menus lead: system, cabinet checkmark and colour, fascia
		// checkmark and colour, pattern, then soap.
		s.systems[system].SystemToggle_Click(system);
		s.colors.CheckmarkCabinet(cabinet);
		s.colors.ChangeCabinet(cabinetColour);
		s.colors.CheckmarkFascia(fascia);
		s.colors.ChangeFacia(fasciaColour);
		if (pattern != null)
			s.patterns.ChangePattern(pattern);
		s.soaps[formula].isOn = true;
	}

	static void AssertMenus(Scene s, bool system, bool color, bool fmxColor, bool pattern, bool soap, Button overlay = null)
	{
		// The order is system, colour, FMX colour, pattern, soap, then the overlay, which is
		// expected to be open exactly when any menu is. Other bars pass their own overlay.
		bool[] open = new[] { s.systemMenu, s.colorMenu, s.fmxColorMenu, s.patternMenu, s.soapMenu, (overlay ?? s.overlay).gameObject }.Select(g => g.activeSelf).ToArray();
		Assert.Equal(new[] { system, color, fmxColor, pattern, soap, system || color || fmxColor || pattern || soap }, open);
	}

	[Fact]
	public void TabsOpenTheirMenusAndTheOverlayClosesThemAll()
	{
		Scene s = Start();
		AssertMenus(s, false, false, false, false, false);
		// The info menu is opened first so the test can check that tab one closes it.
		s.systemInfoMenu.SetActive(true);
		s.tabs[0].isOn = true;
		AssertMenus(s, true, false, false, false, false);
		Assert.False(s.systemInfoMenu.activeSelf);
		s.tabs[0].isOn = false;
		s.tabs[1].isOn = true;
		AssertMenus(s, false, true, false, false, false);
		s.tabs[1].isOn = false;
		// With fmxCheck set, tab two opens the FMX colour menu instead of the colour menu.
		s.holder.fmxCheck = true;
		s.tabs[1].isOn = s.tabs[2].isOn = s.tabs[3].isOn = true;
		Assert.True(s.arrows.Skip(1).All(a => a.gameObject.activeSelf));
		AssertMenus(s, false, false, true, true, true);
		s.overlay.onClick.Invoke();
		AssertMenus(s, false, false, false, false, false);
		Assert.True(s.tabs.All(t => !t.isOn) && s.arrows.All(a => !a.gameObject.activeSelf));

		// The other bottom bars over the same menus: tab 1 system (or brand), 2 pattern (or system), 3 colour, 4 soap.
		GameObject bar = new GameObject("BottomButtons");
		bar.SetActive(false);
		Toggle[] t = Many<Toggle>(bar, "Tab", 4);
		Image[] a = Many<Image>(bar, "Arrow", 4);
		Button overlay = Child(bar, "Overlay").AddComponent<Button>();
		BottomButtonUICu one = bar.AddComponent<BottomButtonUICu>();
		BottomButtonsUICu two = bar.AddComponent<BottomButtonsUICu>();
		// Both bars share the same tabs, arrows and overlay and the scene's menus, and their tabs
		// are left without listeners.
		foreach (MonoBehaviour b in new MonoBehaviour[] { one, two })
		{
			Tabs(b, t, a, false);
			Set(b, "grayOverlayButton", overlay, "systemMenu", s.systemMenu, "systemInfoMenu", s.systemInfoMenu, "colorMenu", s.colorMenu, "soapMenu", s.soapMenu);
		}
		one.fmxColorMenu = s.fmxColorMenu; one.patternMenu = s.patternMenu;
		two.brandMenu = Child(bar, "BrandMenu"); two.brandInfoMenu = Child(bar, "BrandInfoMenu");
		bar.SetActive(true);
		EngineHost.Frame();

		// The tabs are switched on, and each click method is then called directly, because these
		// tabs trigger nothing themselves.
		t[0].isOn = t[1].isOn = t[2].isOn = t[3].isOn = true;
		one.ToggleOne_Click(); one.ToggleTwo_Click(); one.ToggleThree_Click(); one.ToggleFour_Click();
		AssertMenus(s, true, false, true, true, true, overlay);
		one.DismissMenusButton_Click();
		AssertMenus(s, false, false, false, false, false, overlay);
		t[0].isOn = t[1].isOn = t[2].isOn = t[3].isOn = true;
		two.ToggleOne_Click(); two.ToggleTwo_Click(); two.ToggleThree_Click(); two.ToggleFour_Click();
		Assert.True(two.brandMenu.activeSelf);
		AssertMenus(s, true, true, false, false, true, overlay);
		two.DismissMenusButton_Click();
		Assert.False(two.brandMenu.activeSelf);
		AssertMenus(s, false, false, false, false, false, overlay);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ChoosingASystemMovesOnToItsColoursSoapsAndViewpoint()
	{
		Scene s = Start();
		s.tabs[0].isOn = true;

		// Choosing ADX clears fmxCheck, shows the pattern tab, moves from tab one to tab two and
		// offers only ADX soaps.
		s.systems["ADX"].SystemToggle_Click("ADX");

		Assert.False(s.holder.fmxCheck);
		Assert.True(s.patternTab.activeSelf);
		Assert.True(s.tabs[1].isOn && !s.tabs[0].isOn);
		AssertMenus(s, false, true, false, false, false);
		Assert.Equal(new Vector3(3, 1, -5), s.camera.transform.position);
		Assert.Equal(new[] { "ADX Foam" }, s.ShownSoaps());
		Assert.Equal("ADX", s.holder.sharePhotoData.dispenserName);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ColoursPatternAndSoapDressTheModelMenuByMenu()
	{
		Scene s = Start();
		s.systems["LTX"].SystemToggle_Click("LTX");
		// Each pick closes its menu and opens the next: cabinet stays in colours, fascia moves to
		// patterns, pattern moves to soaps, and soap closes everything.
		s.colors.CheckmarkCabinet(1);
		s.colors.ChangeCabinet("White");
		Assert.Equal(new[] { false, true }, s.colors.cabinetCheckmarks.Select(c => c.activeSelf));
		Assert.Equal(new[] { Inactive, Active }, s.colors.cabinetCheckBoxes.Select(b => b.color));
		Assert.Equal("LTX_Cabinet_White", s.Tex("LTXCabinet"));
		AssertMenus(s, false, true, false, false, false);

		s.colors.CheckmarkFascia(0);
		s.colors.ChangeFacia("Red");
		Assert.Equal(new[] { true, false, false }, s.colors.fasciaCheckmarks.Select(c => c.activeSelf));
		Assert.Equal(0, s.holder.checkmarkIndex);
		Assert.Equal("LTX_Fascia_Red", s.Tex("LTXFascia"));
		AssertMenus(s, false, false, false, true, false);

		s.patterns.ChangePattern("Waves");
		Assert.Equal("LTX_Waves_Red", s.Tex("LTXPattern"));
		AssertMenus(s, false, false, false, false, true);
		s.soaps["LTX Lotion"].isOn = true;
		Assert.Equal("LTX Lotion", s.Tex("LTXSoap"));
		AssertMenus(s, false, false, false, false, false);

		// "None" puts the Blank texture on the pattern and still moves on to soaps.
		s.patterns.ChangePattern("None");
		Assert.Equal("Blank", s.Tex("LTXPattern"));
		AssertMenus(s, false, false, false, false, true);
		s.overlay.onClick.Invoke();
		s.tabs[1].isOn = true;
		// The colour button closes the colour menu that tab two opened.
		s.colorButton.ColorToggle_Click();
		AssertMenus(s, false, false, false, false, false);

		s.tabs[0].isOn = true;
		// InfoButton_Click swaps the system menu for its info page and fills the header and text
		// from that button; BackButton_Click swaps them back.
		s.systems["ADX"].InfoButton_Click();
		Assert.Equal(new[] { false, true }, new[] { s.systemMenu.activeSelf, s.systemInfoMenu.activeSelf });
		Assert.Equal(new[] { "ADX dispenser", "About the ADX" }, new[] { s.infoHeader.text, s.infoText.text });
		s.systems["ADX"].BackButton_Click();
		Assert.Equal(new[] { true, false }, new[] { s.systemMenu.activeSelf, s.systemInfoMenu.activeSelf });
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ChoicesAreKeptAndACaptureRestoresThem()
	{
		Scene s = Start();
		Dress(s, "LTX", 1, "White", 1, "Blue", "Waves", "LTX Lotion");
		SharePhotoData d = s.holder.sharePhotoData;
		Assert.Equal(new[] { "LTX", "White", "Blue", "Waves", "LTX Lotion" }, new[] { d.dispenserName, d.cabColor, d.fasciaColor, d.pattern, d.formula });
		// Switching to FMX-20 and back to LTX keeps the recorded pattern.
		s.systems["FMX-20"].SystemToggle_Click("FMX-20");
		s.systems["LTX"].SystemToggle_Click("LTX"); // the LTX still shows its pattern
		Assert.Equal("Waves", d.pattern);

		// No capture: the example screen, the default textures and the default choices.
		s = Load();
		Assert.True(s.exampleScreen.activeSelf);
		Assert.Equal(new[] { "cabinetDefaultTexLTX", "fasciaDefaultTexLTX", null, null }, s.Look("LTX"));
		Assert.Equal(new[] { "cabinetDefaultTexADX", "fasciaDefaultTexADX", null, null }, s.Look("ADX"));
		d = s.holder.sharePhotoData;
		Assert.Equal(new[] { "LTX", "Black", "Chrome", "", "" }, new[] { d.dispenserName, d.cabColor, d.fasciaColor, d.pattern, d.formula });

		Dress(s, "LTX", 1, "White", 1, "Blue", "Waves", "LTX Lotion");
		// Setting ScreenCaptureCheck before the next Load makes it restore the picks, hide the
		// example screen and return the camera to the LTX viewpoint.
		PlayerPrefs.SetString(Holder.ScreenCaptureCheck, Holder.Success);
		s = Load();
		Assert.False(s.exampleScreen.activeSelf);
		Assert.Equal(new[] { "LTX_Cabinet_White", "LTX_Fascia_Blue", "LTX_Waves_Blue", "LTX Lotion" }, s.Look("LTX"));
		Assert.Equal(new[] { false, true, false }, s.colors.fasciaCheckmarks.Select(c => c.activeSelf));
		Assert.Equal(new Vector3(0, 1, -5), s.camera.transform.position);
		AssertMenus(s, false, false, false, false, false);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void LtxAdxFmxAndChromeBranches()
	{
		Scene s = Start();
		// LTX: a chrome fascia follows the cabinet colour, the pattern follows the fascia.
		Dress(s, "LTX", 0, "Black", 2, "Chrome", "Dots", "LTX Foam");
		Assert.Equal(new[] { "LTX_Cabinet_Black", "LTX_Fascia_Chrome_Black", "LTX_Dots_Chrome", "LTX Foam" }, s.Look("LTX"));
		s.colors.ChangeCabinet("White");
		Assert.Equal("LTX_Fascia_Chrome_White", s.Tex("LTXFascia"));

		// ADX: its own renderers, chrome too; "None" is kept as no pattern and restored as none.
		Dress(s, "ADX", 1, "White", 2, "Chrome", "None", "ADX Foam");
		Assert.Equal(new[] { "ADX_Cabinet_White", "ADX_Fascia_Chrome_White", "Blank", "ADX Foam" }, s.Look("ADX"));
		Assert.Equal("LTX_Cabinet_White", s.Tex("LTXCabinet"));
		// ShareCaptureCheck restores picks on Load as well, including "None" as Blank.
		PlayerPrefs.SetString(Holder.ShareCaptureCheck, Holder.Success);
		s = Load();
		Assert.Equal(new[] { "ADX_Cabinet_White", "ADX_Fascia_Chrome_White", "Blank", "ADX Foam" }, s.Look("ADX"));
		s.colors.ChangeFacia("Red"); // a new fascia colour brings no pattern with it
		Assert.Equal("Blank", s.Tex("ADXPattern"));

		// FMX-20: no pattern tab, the FMX fascia checkmarks, on to soaps once the fascia is set.
		s.systems["FMX-20"].SystemToggle_Click("FMX-20");
		Assert.True(s.holder.fmxCheck);
		Assert.False(s.patternTab.activeSelf);
		AssertMenus(s, false, false, true, false, false);
		Assert.Equal(new[] { "FMX-20 Foam" }, s.ShownSoaps());
		Assert.Equal(new Vector3(6, 1, -5), s.camera.transform.position);
		s.colors.CheckmarkFascia(1);
		Assert.Equal(new[] { false, true }, s.colors.fmxFasciaCheckmarks.Select(c => c.activeSelf));
		s.colors.ChangeFacia("Red");
		AssertMenus(s, false, false, false, false, true);
		s.colors.ChangeCabinet("Black");
		s.soaps["FMX-20 Foam"].isOn = true;
		// FMX has no pattern texture, so the pattern stays null until the reload sets it to Blank.
		Assert.Equal(new[] { "FMX_Cabinet_Black", "FMX_Fascia_Red", null, "FMX-20 Foam" }, s.Look("FMX"));
		s = Load();
		Assert.Equal(new[] { "FMX_Cabinet_Black", "FMX_Fascia_Red", "Blank", "FMX-20 Foam" }, s.Look("FMX"));
		Assert.Equal(new[] { false, true }, s.colors.fmxFasciaCheckmarks.Select(c => c.activeSelf));
		Assert.Empty(EngineHost.Exceptions);
	}
}
