/*
 * Drives the log-in level against the harness server. Each test resets the harness, starts the app
 * and waits for the reachability check. It then builds the level's controllers under one canvas
 * and wires their private fields by name through EngineHost.SetField. Tests type into input
 * fields, call the controllers' click handlers directly, and advance frames with Run or RunTo so
 * pending requests and level loads can finish. Results are read from UI state, the user.cache
 * file, the per-user Brands.cache folder, the emails the server captured, and
 * EngineHost.Exceptions, which each test expects to be empty at its end.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AccountTests
{
	// The log-in level's objects, made and wired as its scene holds them.
	class LoginScene
	{
		/// <summary>
		/// Only the components a test drives or reads are kept here; objects that are merely wired
		/// into a controller stay local to Build.
		/// </summary>
		public LoginController login;
		public RegisterViewController register;
		public CountryDropdownController country;
		public PasscodeHandler passcodeHandler;
		public ChangePasswordController forgot;
		public RegView regView;
		public InputField email, password, firstName, lastName, regEmail, passcode, forgotEmail;
		public Text loginError, registerError, countryText, forgotError;
		public Animator registerAnimator, successAnimator;
		public Image[] markers;
		public Periods spinner;
		public Button popup;
		public GameObject dropdownContent;
	}

	/// <summary>
	/// Creates a named child object under parent and returns the new component, so every object
	/// built in Build sits under the one canvas root.
	/// </summary>
	static T Add<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go.AddComponent<T>();
	}

	// Starts the app (it ends on "Login"), waits for the connectivity check, then loads the level.
	static LoginScene Open(string level = "Login", bool online = true)
	{
		// The online flag goes to the harness, and the IsNetVerified assertion below checks that
		// the verifier settled on the matching result.
		Harness.Reset(online);
		Assert.Equal("Login", Harness.Start());
		// Waits, with a limit of 100, for the verifier to leave PendingVerification; RunUntil's
		// result is not asserted, so a timeout surfaces only through the IsNetVerified check.
		EngineHost.RunUntil(() => InternetReachabilityVerifier.Instance.status != InternetReachabilityVerifier.Status.PendingVerification, 100);
		Assert.Equal(online, InternetCheckEventHandler.IsNetVerified());
		return Build(level);
	}

	static LoginScene Build(string level)
	{
		// The level is loaded before anything is built. The root then stays inactive while every
		// field is set and is activated only at the end.
		Application.LoadLevel(level);
		LoginScene s = new LoginScene();
		GameObject root = new GameObject("Canvas");
		root.SetActive(false);
		GoogleAnalyticsV4 analytics = Add<GoogleAnalyticsV4>(root, "Analytics");
		// loggedEvents is static, so it is cleared here to keep events from earlier tests out of
		// the registration test's check.
		GoogleAnalyticsV4.loggedEvents.Clear();

		s.spinner = Add<Periods>(root, "Periods");
		// The spinner carries its own Text and starts hidden; tests expect it hidden again once a
		// log-in attempt has ended.
		s.spinner.gameObject.AddComponent<Text>();
		s.spinner.gameObject.SetActive(false);

		s.login = Add<LoginController>(root, "Login");
		s.email = Add<InputField>(root, "Email");
		s.password = Add<InputField>(root, "Password");
		s.loginError = Add<Text>(root, "LoginError");
		s.loginError.gameObject.SetActive(false);
		Text regLoginError = Add<Text>(root, "RegisterLoginError");
		// These strings must match the controllers' field names exactly, reigsterErrorText
		// included, because nothing checks them at compile time.
		SetFields(s.login, ("errorText", s.loginError), ("reigsterErrorText", regLoginError), ("emailaddress", s.email),
			("password", s.password), ("shareAnimator", Add<Animator>(root, "ShareAnim")), ("periodController", s.spinner));

		s.passcodeHandler = Add<PasscodeHandler>(root, "Passcode");
		s.passcode = Add<InputField>(root, "PasscodeField");
		SetFields(s.passcodeHandler, ("passcode", s.passcode), ("loginController", s.login));

		// the country dropdown: its list is filled at Start from a prefab row (a Button with a Text)
		s.country = Add<CountryDropdownController>(root, "Country");
		s.countryText = Add<Text>(root, "CountryText");
		s.countryText.text = "Country";
		// The panel holds the Content object that receives the rows, and the register test reads
		// the dropdown's open state through dropdownContent.transform.parent.
		GameObject panel = new GameObject("DropdownPanel");
		panel.transform.SetParent(root.transform);
		s.dropdownContent = Add<CanvasGroup>(panel, "Content").gameObject;
		// The row becomes a prefab through EngineHost.MakePrefab, and its Label child is the Text
		// that FillRegistration matches against a country name.
		GameObject row = new GameObject("CountryRow");
		row.AddComponent<Button>();
		Add<Text>(row, "Label");
		// With three country names, Start is expected to create exactly three rows under Content.
		SetFields(s.country, ("topText", s.countryText), ("dropdownPanel", panel), ("dropdownElementPrefab", EngineHost.MakePrefab(row)),
			("dropdownContent", s.dropdownContent), ("contentCanvasGroup", s.dropdownContent.GetComponent<CanvasGroup>()),
			("countryNames", new[] { "Canada", "Mexico", "United States" }));

		s.register = Add<RegisterViewController>(root, "Register");
		// The registration test looks for this page's event in GoogleAnalyticsV4.loggedEvents, so
		// the analytics component must be wired in here.
		EngineHost.SetField(s.register.gameObject.AddComponent<PageAnalyticsController>(), "googleAnalytics", analytics);
		s.registerAnimator = Add<Animator>(root, "RegisterAnim");
		s.successAnimator = Add<Animator>(root, "SuccessAnim");
		s.firstName = Add<InputField>(root, "FirstName");
		s.lastName = Add<InputField>(root, "LastName");
		s.regEmail = Add<InputField>(root, "RegEmail");
		s.registerError = Add<Text>(root, "RegisterError");
		// There are four markers, indexed first name, last name, email and country, and the
		// validation test reads each marker's alpha.
		s.markers = Enumerable.Range(0, 4).Select(i => Add<Image>(root, "Marker" + i)).ToArray();
		SetFields(s.register, ("animator", s.registerAnimator), ("successanimator", s.successAnimator), ("signUpText", Add<Text>(root, "SignUp")),
			("loginText", Add<Text>(root, "LoginTab")), ("errorText", s.registerError), ("firstName", s.firstName), ("lastName", s.lastName),
			("EmailAddress", s.regEmail), ("Country", s.country), ("errorImages", s.markers), ("periodController", s.spinner),
			("passcodeHandler", s.passcodeHandler));
		// RegView is created with new rather than added as a component and shares the register
		// animator, so both controllers' triggers land in one firedTriggers list.
		s.regView = new RegView();
		EngineHost.SetField(s.regView, "animator", s.registerAnimator);

		s.forgot = Add<ChangePasswordController>(root, "Forgot");
		s.forgotEmail = Add<InputField>(root, "ForgotEmail");
		s.forgotError = Add<Text>(root, "ForgotError");
		s.forgotError.gameObject.SetActive(false);
		s.popup = Add<Button>(root, "Popup");
		s.popup.gameObject.SetActive(false);
		SetFields(s.forgot, ("emailaddress", s.forgotEmail), ("popupButton", s.popup), ("errorText", s.forgotError));

		// Activating the root and running one frame lets the components start with all their
		// fields already set; the country list, for example, is filled then.
		root.SetActive(true);
		EngineHost.Frame();
		return s;
	}

	static void SetFields(object target, params (string name, object value)[] fields)
	{
		foreach (var f in fields)
			EngineHost.SetField(target, f.name, f.value);
	}

	/// <summary>
	/// Advances a fixed number of frames, 30 by default, whether or not the pending work has
	/// finished.
	/// </summary>
	static void Run(int frames = 30)
	{
		for (int i = 0; i < frames; i++)
			EngineHost.Frame();
	}

	/// <summary>
	/// Runs frames until the named level is loaded, with a limit of 600, and returns whether it was
	/// reached.
	/// </summary>
	static bool RunTo(string level)
	{
		return EngineHost.RunUntil(() => Application.loadedLevelName == level, 600);
	}

	/// <summary>
	/// Returns the Email field of user.cache, or null when the file is absent, so a NotEqual check
	/// passes both when no user is saved and when another user is.
	/// </summary>
	static string SavedUserEmail()
	{
		string path = Path.Combine(Harness.DataPath, "user.cache");
		return File.Exists(path) ? new JSONObject(File.ReadAllText(path)).GetField("Email").str : null;
	}

	/// <summary>
	/// A user counts as synced only when Brands.cache exists in a folder named after the email and
	/// the cache manager reports cacheLoaded.
	/// </summary>
	static bool Synced(string email)
	{
		return File.Exists(Path.Combine(Harness.DataPath, email, "Brands.cache")) && CacheManager.Instance.cacheLoaded;
	}

	static string LastPasscode(string to)
	{
		// Takes the last captured email to that address and returns its first six-digit run. Last
		// throws when no email went there, and an email without six digits yields "".
		return Regex.Match(Harness.Server.Emails.Last(m => m.To == to).Body, @"\d{6}").Value;
	}

	static void LogIn(LoginScene s, string email, string passcode)
	{
		s.email.text = email;
		// The passcode goes into the password field.
		s.password.text = passcode;
		s.login.ClickLogin();
		Run();
	}

	[Fact]
	public void LogInWithPasscodeSavesUserSyncsAndGoesHome()
	{
		LoginScene s = Open();

		// A wrong passcode comes first: it shows the error and must not save this user.
		LogIn(s, Harness.RepEmail, "999999");
		Assert.Equal("Email or password wrong", s.loginError.text);
		Assert.True(s.loginError.gameObject.activeSelf);
		Assert.NotEqual(Harness.RepEmail, SavedUserEmail());

		LogIn(s, Harness.RepEmail, Harness.RepPasscode);
		Assert.True(RunTo("Home"));
		Assert.Equal(Harness.RepEmail, SavedUserEmail());
		Assert.Equal(Harness.RepEmail, CacheManager.Instance.GetActiveUser().email);
		Assert.True(Synced(Harness.RepEmail));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void LogInAfterPopUpLogsGuestOutAndReturnsToLastLevel()
	{
		LoginScene s = Open("LoginAfterPopUP");
		// a guest who browsed the synced catalogue is asked to log in before sharing
		CacheManager.Instance.SetDefaultUser();
		// The cache update coroutine runs on the login controller, with a limit of 300 for the
		// cache to load.
		s.login.StartCoroutine(CacheManager.Instance.StartUpdateCache());
		Assert.True(EngineHost.RunUntil(() => CacheManager.Instance.cacheLoaded, 300));
		// LastLevel names the level the log-in should return to; the test then checks it is
		// removed and that LoginTest holds Success.
		PlayerPrefs.SetString(Holder.LastLevel, "Customize");

		LogIn(s, Harness.RepEmail, Harness.RepPasscode);
		Assert.True(RunTo("Customize"));
		Assert.Equal(Holder.Success, PlayerPrefs.GetString(Holder.LoginTest));
		Assert.False(PlayerPrefs.HasKey(Holder.LastLevel));
		Assert.Equal(Harness.RepEmail, SavedUserEmail());
		// the guest's loaded cache was dropped, so the new user synced into a folder of its own
		Assert.True(Synced(Harness.RepEmail));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void LogInWithoutConnectionShowsMessageAndSendsNothing()
	{
		LoginScene s = Open(online: false);

		LogIn(s, Harness.RepEmail, Harness.RepPasscode);
		Assert.Equal("No internet connection.", s.loginError.text);
		Assert.True(s.loginError.gameObject.activeSelf);
		// The spinner must be hidden again even though no request was sent.
		Assert.False(s.spinner.gameObject.activeSelf);
		Assert.Equal("Login", Application.loadedLevelName);
		Assert.NotEqual(Harness.RepEmail, SavedUserEmail());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void FailedLogInAndResetRequestsShowTheirErrors()
	{
		LoginScene s = Open();
		Harness.Server.Stop(); // the connection drops after the check found it

		// With the server stopped, the log-in shows the same message as for wrong credentials.
		LogIn(s, Harness.RepEmail, Harness.RepPasscode);
		Assert.Equal("Email or password wrong", s.loginError.text);
		Assert.False(s.spinner.gameObject.activeSelf);
		s.forgotEmail.text = Harness.RepEmail;
		s.forgot.ClickForgotPassword();
		Run();
		Assert.Equal("Password could not be reset.", s.forgotError.text);
		Assert.True(s.forgotError.gameObject.activeSelf);
		Assert.Empty(EngineHost.Exceptions);
	}

	static void FillRegistration(LoginScene s, string email)
	{
		s.firstName.text = "Dana";
		s.lastName.text = "Doe";
		s.regEmail.text = email;
		// Opens the dropdown and clicks the row labelled Canada; First throws when no such row
		// exists, for instance if the list was never filled.
		s.country.ToggleState();
		s.dropdownContent.transform.Cast<Transform>().First(r => r.GetComponentInChildren<Text>().text == "Canada").GetComponent<Button>().onClick.Invoke();
	}

	[Fact]
	public void RegisterSendsPasscodeAndRefusesTheSameEmailTwice()
	{
		LoginScene s = Open();
		// OnSubmit and SubmitRegistration each fire Register on the shared animator, which gives
		// the two triggers asserted next.
		s.regView.OnSubmit();
		s.register.SubmitRegistration();
		Assert.Equal(new[] { "Register", "Register" }, s.registerAnimator.firedTriggers);

		// the country list: filled at Start, closed; opened, then a row picked closes it
		Assert.Equal(3, s.dropdownContent.transform.childCount);
		Assert.False(s.dropdownContent.transform.parent.gameObject.activeSelf);
		FillRegistration(s, "dana@shop.example");
		Assert.Equal("Canada", s.country.GetText());
		Assert.False(s.dropdownContent.transform.parent.gameObject.activeSelf);

		// This sends the registration. After 30 frames the success trigger, the analytics event
		// and an emailed six-digit passcode are all expected.
		s.register.SuccessfulSubmit();
		Run();
		Assert.Contains("Success", s.successAnimator.firedTriggers);
		Assert.Contains(GoogleAnalyticsV4.loggedEvents, e => e == ("Registration", "User Registered", "Login", 1));
		Assert.Matches(@"^\d{6}$", LastPasscode("dana@shop.example"));

		// The same email a second time gets the server's error, and no second email is sent, so
		// exactly one email is captured.
		s.register.SuccessfulSubmit();
		Run();
		Assert.Equal("User already exists", s.registerError.text);
		Assert.Single(Harness.Server.Emails);

		// The triggers are cleared so that the dismiss assertions see only what the two
		// DismissRegister calls fire.
		s.successAnimator.firedTriggers.Clear();
		s.registerAnimator.firedTriggers.Clear();
		s.register.DismissRegister();
		s.regView.DismissRegister();
		Assert.Equal(new[] { "Dismiss", "Dismiss" }, s.registerAnimator.firedTriggers);
		Assert.Equal(new[] { "DismissSu" }, s.successAnimator.firedTriggers);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void RegistrationFieldsAreCheckedInOrderBeforeSending()
	{
		LoginScene s = Open();
		(string first, string last, string email, bool country, int marker, string message)[] cases = {
			("", "Doe", "dana@shop.example", true, 0, "Please enter your first name"),
			("Dana", "", "dana@shop.example", true, 1, "Please enter your last name"),
			("Dana", "Doe", "", true, 2, "Please enter Email Address"),
			("Dana", "Doe", "dana@shop", true, 2, "Please enter Email Address"),
			("Dana", "Doe", "dana.shop.example", true, 2, "Please enter Email Address"),
			("Dana", "Doe", "dana@shop.example", false, 3, "Please select your residence country"),
		};
		foreach (var c in cases)
		{
			// Resetting the text to Country undoes any earlier pick. The country case skips
			// FillRegistration, so the text stays Country and counts as no selection.
			s.countryText.text = "Country";
			if (c.country)
				FillRegistration(s, c.email);
			// FillRegistration also fills the names and the email, so the case's values are
			// written again afterwards.
			s.firstName.text = c.first;
			s.lastName.text = c.last;
			s.regEmail.text = c.email;
			s.register.SuccessfulSubmit();
			// Three frames are enough here because a failed check sends nothing, which the empty
			// email list confirms.
			Run(3);
			Assert.Equal(c.message, s.registerError.text);
			// For marker 2 the expected alphas are 0, 0, 1, 0.
			Assert.Equal(Enumerable.Range(0, 4).Select(i => i == c.marker ? 1f : 0f), s.markers.Select(m => m.color.a));
			Assert.Empty(Harness.Server.Emails);
		}
		Assert.Empty(s.successAnimator.firedTriggers);

		FillRegistration(s, "dana@shop.example");
		// After a full fill, validateEntryFields is called directly: it must pass and clear every
		// marker.
		Assert.True(s.register.validateEntryFields());
		Assert.All(s.markers, m => Assert.Equal(0f, m.color.a));
	}

	[Fact]
	public void PasscodeFromTheEmailLogsTheNewUserIn()
	{
		LoginScene s = Open();
		FillRegistration(s, "dana@shop.example");
		s.register.SuccessfulSubmit();
		Run();

		// The passcode is taken from the registration email, so this test depends on the server
		// having sent it.
		s.passcode.text = LastPasscode("dana@shop.example");
		s.passcodeHandler.SubmitPasscode();
		Assert.True(RunTo("Home"));
		Assert.Equal("dana@shop.example", SavedUserEmail());
		Assert.Equal("Dana", CacheManager.Instance.GetActiveUser().firstName);
		Assert.True(Synced("dana@shop.example"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ForgotPasswordEmailsANewPasscodeThatReplacesTheOld()
	{
		LoginScene s = Open();
		// An unknown address shows the reset error, keeps the popup closed and sends no email.
		s.forgotEmail.text = "nobody@shop.example";
		s.forgot.ClickForgotPassword();
		Run();
		Assert.Equal("Password could not be reset.", s.forgotError.text);
		Assert.True(s.forgotError.gameObject.activeSelf);
		Assert.False(s.popup.gameObject.activeSelf);
		Assert.Empty(Harness.Server.Emails);

		s.forgotEmail.text = Harness.RepEmail;
		s.forgot.ClickForgotPassword();
		Run();
		Assert.True(s.popup.gameObject.activeSelf);
		Assert.False(s.forgotError.gameObject.activeSelf);
		string passcode = LastPasscode(Harness.RepEmail);
		// The reset passcode must differ from the old one, and the two log-ins below check that
		// the old one is refused and the new one accepted.
		Assert.NotEqual(Harness.RepPasscode, passcode);
		s.forgot.ClickOkPassword();
		Assert.False(s.popup.gameObject.activeSelf);

		LogIn(s, Harness.RepEmail, Harness.RepPasscode);
		Assert.Equal("Email or password wrong", s.loginError.text);
		LogIn(s, Harness.RepEmail, passcode);
		Assert.True(RunTo("Home"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ContinueAsGuestSyncsTheDefaultUserAndGoesHome()
	{
		// Both guest entry points are tried in turn, each on a freshly opened level.
		foreach (bool fromRegister in new[] { false, true })
		{
			LoginScene s = Open();
			if (fromRegister)
				s.register.backToHome();
			else
				s.login.backwithoutLogin();
			Assert.True(RunTo("Home"));
			Assert.True(CacheManager.Instance.GetActiveUser().IsDefaultUser());
			// A guest syncs into the DEFAULT folder.
			Assert.True(Synced("DEFAULT"));
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
