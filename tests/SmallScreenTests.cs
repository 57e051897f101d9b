/*
 * Drives small UI controllers from several scenes: the guidelines panel, the example pager, the
 * back button, navigation and level loading, input fields that scroll their views, the
 * special-character helper, model textures and the persistent Holder. Each fact loads a level,
 * builds its objects, sets private fields through Add's name and value pairs, then uses Open to
 * wake them and run one frame before it calls handlers or simulates keys, focus and frames.
 * Assertions check Animator triggers, texts, colours, level names, PlayerPrefs, quit requests, and
 * that EngineHost recorded no exceptions.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SmallScreenTests
{
	/// <summary>
	/// Fields are set just after AddComponent, before Open wakes the object, so Awake and Start see
	/// them.
	/// </summary>
	static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
	{
		T c = go.AddComponent<T>();
		foreach (var f in fields)
			EngineHost.SetField(c, f.field, f.value);
		return c;
	}

	/// <summary>
	/// A bare object with no parent, for widgets a controller only references.
	/// </summary>
	static T Widget<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	// Activates the scene's objects (Awake) and runs the first frame (Start).
	static void Open(params GameObject[] scene)
	{
		foreach (GameObject go in scene)
			go.SetActive(true);
		EngineHost.Frame();
	}

	// A tap of the Android back button: down in one frame, up in the next.
	static void Back()
	{
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frame();
		EngineHost.Frame();
	}

	[Fact]
	public void GuidelinesOpenFillsTextsAndCloseDismisses()
	{
		Harness.Reset();
		Application.LoadLevel("Home");
		GameObject dataObj = Harness.SceneObject("GuidelinesData");
		// Each guideline value is distinct, so a text filled from the wrong field shows up in the
		// comparison.
		GuidelinesData data = Add<GuidelinesData>(dataObj, ("minOrder", "12 units"), ("FMX", "FMX ok"), ("ADX", "ADX ok"),
			("LTX", "LTX ok"), ("leadTime", "6 weeks"), ("setupFee", "$250"));
		Text[] texts = Enumerable.Range(0, 6).Select(i => Widget<Text>("Text" + i)).ToArray();
		GameObject panel = Harness.SceneObject("Guidelines");
		Animator animator = panel.AddComponent<Animator>();
		GuideLinesController guide = Add<GuideLinesController>(panel, ("animator", animator), ("testData", data),
			("minOrderText", texts[0]), ("FMXText", texts[1]), ("ADXText", texts[2]), ("LTXText", texts[3]),
			("leadTimeText", texts[4]), ("setupText", texts[5]));
		Open(dataObj, panel);

		guide.Open();
		// Open copies the six data values into the six texts in this order.
		Assert.Equal(new[] { "12 units", "FMX ok", "ADX ok", "LTX ok", "6 weeks", "$250" }, texts.Select(t => t.text));
		guide.Close();
		// Close fires "Dismiss" after the "Show" from Open.
		Assert.Equal(new[] { "Show", "Dismiss" }, animator.firedTriggers);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ExamplesPageWithinFourAndTheDotsAndArrowsFollow()
	{
		Harness.Reset();
		Application.LoadLevel("Customize");
		Color active = new Color(1f, 0f, 0f, 1f), inactive = new Color(0.5f, 0.5f, 0.5f, 1f);
		GameObject dot = new GameObject("PagerDot");
		dot.AddComponent<Image>();
		// The pager copies this dot prefab into the container, one per sprite, so four sprites
		// give four dots.
		EngineHost.MakePrefab(dot);
		GameObject container = Harness.SceneObject("Pagers");
		GameObject pagerObj = Harness.SceneObject("Pager");
		Animator pagerAnimator = pagerObj.AddComponent<Animator>();
		PagerController pager = Add<PagerController>(pagerObj, ("animator", pagerAnimator), ("activeColor", active),
			("inactiveColor", inactive), ("pagerPrefab", dot), ("pagerContainer", container));
		Sprite[] sprites = Enumerable.Range(0, 4).Select(i => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero)).ToArray();
		GameObject exampleUI = Harness.SceneObject("ExampleUI");
		Animator animator = exampleUI.AddComponent<Animator>();
		Image example = Widget<Image>("Example"), leftImage = Widget<Image>("Left"), rightImage = Widget<Image>("Right");
		Button left = Widget<Button>("LeftArrow"), right = Widget<Button>("RightArrow");
		ExampleUIController ui = Add<ExampleUIController>(exampleUI, ("animator", animator), ("pagerController", pager),
			("ExampeUI", exampleUI), ("exampleImage", example), ("sprites", sprites), ("leftB", left), ("rightB", right),
			("leftImage", leftImage), ("rightImage", rightImage));
		// Listeners are added so that invoking the buttons reaches the controller.
		left.onClick.AddListener(ui.arrowLeftClick);
		right.onClick.AddListener(ui.arrowRightClick);
		Open(container, pagerObj, exampleUI);

		Image[] dots = container.GetComponentsInChildren<Image>();
		// Checks the shown sprite, that only the dot at pos has the active colour, and which arrow
		// images are on.
		void Shows(int pos, bool leftOn, bool rightOn)
		{
			Assert.Same(sprites[pos], example.sprite);
			Assert.Equal(Enumerable.Range(0, 4).Select(i => i == pos ? active : inactive), dots.Select(d => d.color));
			Assert.Equal((leftOn, rightOn), (leftImage.enabled, rightImage.enabled));
		}
		Assert.Equal(4, dots.Length);
		// From page 0: left stays at 0; right moves to 1 with both arrows on; two more reach 3
		// with the right arrow off; right stays at 3; left goes back to 2.
		Shows(0, false, true);
		left.onClick.Invoke();
		Shows(0, false, true);
		right.onClick.Invoke();
		Shows(1, true, true);
		right.onClick.Invoke();
		right.onClick.Invoke();
		Shows(3, true, false);
		right.onClick.Invoke();
		Shows(3, true, false);
		left.onClick.Invoke();
		Shows(2, true, true);

		exampleUI.SetActive(false);
		// Open activates the deactivated object again.
		ui.Open();
		Assert.True(exampleUI.activeSelf);
		ui.Dismiss();
		Assert.Equal(new[] { "Show", "Dismiss" }, animator.firedTriggers);
		// The pager's share and back buttons fire "Share" and then "BackToScreen".
		pager.SharePictureButton();
		pager.GoBackButton();
		Assert.Equal(new[] { "Share", "BackToScreen" }, pagerAnimator.firedTriggers);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void BackButtonToastsThenQuitsOnHomeAndLoginAndGoesHomeElsewhere()
	{
		Harness.Reset();
		foreach (string level in new[] { "Home", "Login" })
		{
			Application.LoadLevel(level);
			GameObject toast = Harness.SceneObject("Toast", null, "Toast"), controls = Harness.SceneObject("AndroidNativeControls");
			Animator toastAnimator = toast.AddComponent<Animator>();
			AndroidNativeControls native = controls.AddComponent<AndroidNativeControls>();
			Open(toast, controls);

			// On Home and Login the first back press only shows the toast.
			Back();
			Assert.Equal(new[] { "Show" }, toastAnimator.firedTriggers);
			Assert.False(Application.quitRequested);
			// After toastTime × 30 frames the toast hides.
			for (int i = 0; i < native.toastTime * 30; i++)
				EngineHost.Frame();
			Assert.Equal(new[] { "Show", "Hide" }, toastAnimator.firedTriggers);
			// With the toast hidden, one press shows it again without quitting; a second press
			// while it shows requests quit, and the level stays the same.
			Back();
			Assert.False(Application.quitRequested);
			Back();
			Assert.True(Application.quitRequested);
			Assert.Equal(level, Application.loadedLevelName);
			Harness.NewInstall();
		}

		foreach (string level in new[] { "Show", "Customize", "ImageGallery" })
		{
			Application.LoadLevel(level);
			GameObject cam = Harness.SceneObject("BackgroundCamera", null, "BackgroundCam"), controls = Harness.SceneObject("AndroidNativeControls");
			Renderer background = cam.AddComponent<Renderer>();
			cam.AddComponent<BackgroundCamera>();
			controls.AddComponent<AndroidNativeControls>();
			Open(cam, controls);
			// The background renderer's texture is the live camera feed.
			WebCamTexture live = (WebCamTexture)background.material.mainTexture;

			Back();
			Assert.Equal("Home", Application.loadedLevelName);
			// On the other levels back goes to Home; the feed keeps playing only when leaving
			// ImageGallery.
			Assert.Equal(level == "ImageGallery", live.isPlaying);
			Assert.False(Application.quitRequested);
		}
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void NavigationMenuAndLevelButtons()
	{
		Harness.Reset();
		Application.LoadLevel("Learn");
		GameObject menu = Harness.SceneObject("NavigationMenu"), nav = Harness.SceneObject("Navigation");
		Button openButton = Widget<Button>("OpenMenu");
		NavigationMenuController navigation = nav.AddComponent<NavigationMenuController>();
		navigation.navigationMenu = menu;
		navigation.openNavigationMenuButton = openButton;
		Open(nav);

		navigation.OpenNavigationMenu();
		// Opening shows the menu and hides its open button; closing reverses both.
		Assert.Equal((true, false), (menu.activeSelf, openButton.gameObject.activeSelf));
		navigation.CloseNavigationMenu();
		Assert.Equal((false, true), (menu.activeSelf, openButton.gameObject.activeSelf));
		PlayerPrefs.SetString(Holder.LastLevel, "Learn");
		// The Home button loads Home after a frame and deletes the saved last level.
		navigation.HomeButton_Click();
		EngineHost.Frame();
		Assert.Equal("Home", Application.loadedLevelName);
		Assert.False(PlayerPrefs.HasKey(Holder.LastLevel));

		SceneController levels = Add<SceneController>(Harness.SceneObject("SceneController"));
		Open(levels.gameObject);
		// Loading ImageGallery shows no activity indicator.
		levels.LoadLevel("ImageGallery");
		EngineHost.Frame();
		Assert.Equal("ImageGallery", Application.loadedLevelName);
		Assert.False(Handheld.activityIndicatorShown);
		levels = Add<SceneController>(Harness.SceneObject("SceneController"));
		Open(levels.gameObject);
		// Loading Customize shows the indicator at once and changes level on the next frame.
		levels.LoadLevel("Customize");
		Assert.True(Handheld.activityIndicatorShown);
		EngineHost.Frame();
		Assert.Equal("Customize", Application.loadedLevelName);
		levels = Add<SceneController>(Harness.SceneObject("SceneController"));
		Open(levels.gameObject);
		// A new SceneController starting in the loaded level hides the indicator again.
		Assert.False(Handheld.activityIndicatorShown);
		// The Show button loads at once, without waiting a frame.
		levels.ShowButton_Click();
		Assert.Equal("Show", Application.loadedLevelName);

		Application.LoadLevel("ShareAR");
		ShareAR share = Add<ShareAR>(Harness.SceneObject("ShareAR"));
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		Open(share.gameObject);
		// ShareAR forces portrait when it starts, even from landscape.
		Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
		share.CancelButton_Click();
		Assert.Equal("Show", Application.loadedLevelName);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void InputFieldsMoveTheirScrollViewsWhileFocused()
	{
		Harness.Reset();
		Application.LoadLevel("Login");
		GameObject canvas = Harness.SceneObject("Canvas");
		canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);
		ScrollRect scroll = Widget<ScrollRect>("Scroll"), scroll2 = Widget<ScrollRect>("Scroll2");
		scroll.verticalNormalizedPosition = scroll2.verticalNormalizedPosition = 0.5f;
		GameObject lower = Harness.SceneObject("EmailField"), upper = Harness.SceneObject("NameField");
		lower.AddComponent<RectTransform>().anchoredPosition = new Vector2(0, -600);
		InputField lowerField = lower.AddComponent<InputField>(), upperField = upper.AddComponent<InputField>();
		InputFieldPosition position = lower.AddComponent<InputFieldPosition>();
		position.canvasRect = canvas;
		position.scrollRect = scroll.gameObject;
		position.scrollRect2 = scroll2.gameObject;
		InputFieldPositionReset reset = upper.AddComponent<InputFieldPositionReset>();
		reset.scrollRect = scroll.gameObject;
		reset.scrollRect2 = scroll2.gameObject;
		Open(canvas, lower, upper);

		// Nothing focused yet, so both views keep their starting position.
		Assert.Equal((0.5f, 0.5f), (scroll.verticalNormalizedPosition, scroll2.verticalNormalizedPosition));
		lowerField.isFocused = true;
		EngineHost.Frame();
		// Focusing the field set lower on the 1080×1920 canvas moves both scroll views from 0.5 to
		// 0.7375.
		Assert.Equal(0.7375f, scroll.verticalNormalizedPosition, 4);
		Assert.Equal(0.7375f, scroll2.verticalNormalizedPosition, 4);
		lowerField.isFocused = false;
		upperField.isFocused = true;
		EngineHost.Frame();
		// Focusing the field with the reset component moves both views to the top, 1.
		Assert.Equal((1f, 1f), (scroll.verticalNormalizedPosition, scroll2.verticalNormalizedPosition));
		scroll.verticalNormalizedPosition = 0.2f;
		upperField.isFocused = false;
		EngineHost.Frame();
		// With no field focused, a position set by hand is left alone.
		Assert.Equal(0.2f, scroll.verticalNormalizedPosition);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SpecialCharactersAndModelTextureSetters()
	{
		// "(TM)" becomes ™ and "(RT)" becomes ®; text without them is unchanged.
		Assert.Equal("Brand™ Foam® soap™", SpecialCharacter.AddSpecialCharacters("Brand(TM) Foam(RT) soap(TM)"));
		Assert.Equal("Plain", SpecialCharacter.AddSpecialCharacters("Plain"));

		Harness.Reset();
		Application.LoadLevel("Customize");
		Material brand = new Material(), fascia = new Material(), symbol = new Material(), cabinet = new Material(), soap = new Material();
		GameObject model = Harness.SceneObject("LTX");
		ModelTextureControllerCu textures = Add<ModelTextureControllerCu>(model, ("brand", brand), ("fascia", fascia),
			("symbol", symbol), ("cabinet", cabinet), ("soap", soap));
		ColorCombination combo = new ColorCombination { cabinetTexture = new Texture2D(2, 2), fasciaTexture = new Texture2D(2, 2) };
		GameObject camera = Harness.SceneObject("Camera");
		CameraController cameraController = Add<CameraController>(camera, ("modelControllers", new[] { textures }), ("colorCombinations", new[] { combo }));
		Open(model, camera);

		Texture2D[] tex = Enumerable.Range(0, 6).Select(i => new Texture2D(2, 2)).ToArray();
		textures.SetBrand(tex[0]);
		textures.SetFascia(tex[1]);
		textures.SetSymbol(tex[2]);
		textures.SetCabinet(tex[3]);
		textures.SetSoap(tex[4]);
		textures.SetPattern(tex[5]);
		// The five named setters each replace their own material's main texture.
		Assert.Equal<Texture>(tex.Take(5), new[] { brand, fascia, symbol, cabinet, soap }.Select(m => m.mainTexture));
		// Applying the camera's first colour combination to its first model sets the cabinet and
		// fascia textures.
		cameraController.RequestModelController(0).SetColorCombination(cameraController.RequestColorCombo(0));
		Assert.Same(combo.cabinetTexture, cabinet.mainTexture);
		Assert.Same(combo.fasciaTexture, fascia.mainTexture);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void HolderFirstInstanceStaysAndClearEmptiesTheShareLists()
	{
		Harness.Reset();
		Assert.Equal("Login", Harness.Start());
		Holder holder = GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>();
		holder.ImageList.Add("photo-1");
		holder.PDFList.Add(9);
		holder.pdfUrlList.Add("http://pdf.example/9.pdf");
		holder.EmailList.Add("a@b.example");
		holder.fNameList.Add("Ann");
		holder.lNameList.Add("Bee");
		holder.countnum = 2;
		holder.shareNotes = "notes";
		holder.fmxCheck = true;
		Application.LoadLevel("Home");

		GameObject second = Harness.SceneObject("HolderObject", null, "Holder");
		second.AddComponent<Holder>();
		Open(second);
		// The second Holder's object is destroyed at wake, so it tests false and only the first
		// stays tagged.
		Assert.False(second);
		Assert.Single(GameObject.FindGameObjectsWithTag("Holder"));
		Assert.Same(holder, GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>());
		Application.LoadLevel("Customize");
		// The first Holder survives a later level load, and the screen is kept from sleeping.
		Assert.True(holder);
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);

		holder.Clear();
		Assert.Empty(holder.ImageList.Concat(holder.EmailList).Concat(holder.fNameList).Concat(holder.lNameList).Concat(holder.pdfUrlList));
		Assert.Empty(holder.PDFList);
		// Clear empties every list, zeroes the count and the notes, and leaves fmxCheck true.
		Assert.Equal((0, "", true), (holder.countnum, holder.shareNotes, holder.fmxCheck));
		Assert.Empty(EngineHost.Exceptions);
	}
}
