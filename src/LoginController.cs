/*
 * Runs the login form. ClickLogin or RegisterLogin builds an Email/credential object, wraps it
 * under "UserData" and POSTs it as JSON to the VerifyUser service. If the reply has d.Status equal
 * to "Success", the active user is logged out and replaced by one built from the reply's names and
 * the submitted credentials. The cache is then refreshed, and the next scene loads once
 * cacheLoaded is true. The connection flag follows InternetCheckEventHandler events and gates
 * ClickLogin.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic; 


public class LoginController : MonoBehaviour
{
    [SerializeField]
    private Text errorText;
    
    [SerializeField]
    private Text reigsterErrorText;

    [SerializeField]
    private InputField emailaddress;

    [SerializeField]
    private InputField password;

    [SerializeField]
    private Animator shareAnimator;

    private bool connection;

    [SerializeField]
    private Periods periodController; 

    /// <summary>
    /// Picks where SetActiveUser reads the email and password: the stored register values when
    /// true, the input fields when false.
    /// </summary>
    private bool isRegisterLogin;
    private string registerEmail;
    private string registerPassword;

    void Start()
    {
        //Subscribe to event
        InternetCheckEventHandler.ConnectionFound += UpdateStatus;
        // Both events call the same handler, and it re-reads IsNetVerified instead of using the
        // event argument.
        InternetCheckEventHandler.ConnectionLost += UpdateStatus;
        //Initialize the ConnectionStatus variable
        UpdateStatus(string.Empty);
    }

    void OnDestroy()
    {
        InternetCheckEventHandler.ConnectionFound -= UpdateStatus;
        InternetCheckEventHandler.ConnectionLost -= UpdateStatus;
    }

    public void UpdateStatus(string status)
    {
        connection = InternetCheckEventHandler.IsNetVerified();
    }

    public void ClickLogin()
    {
        errorText.gameObject.SetActive(false);
        if (connection == true)
        {
            createLogin(); 
        }
        else
        {
            errorText.gameObject.SetActive(true);
            errorText.text = "No internet connection."; 
        }
    }

    public void createLogin()
    {
        JSONObject login = new JSONObject(JSONObject.Type.OBJECT);
        login.AddField("Email", emailaddress.text);
        login.AddField("credential", password.text);
        // Clearing the flag makes SetActiveUser use the input fields, even if an earlier
        // RegisterLogin set it.
        isRegisterLogin = false; 
        StartLoadingSpinner(); 
        StartCoroutine(ConstructPOST(login)); 
    }

    public void RegisterLogin(string emailAddress, string password)
    {
        JSONObject login = new JSONObject(JSONObject.Type.OBJECT);
        login.AddField("Email", emailAddress);
        login.AddField("credential", password);
        isRegisterLogin = true;
        registerEmail = emailAddress;
        // These are kept because the input fields may not hold the values used for this login.
        registerPassword = password; 
        StartLoadingSpinner(); 
        StartCoroutine(ConstructPOST(login)); 
    }

    IEnumerator ConstructPOST(JSONObject login)
    {
        JSONObject container = new JSONObject(JSONObject.Type.OBJECT);
        container.AddField("UserData", login);
        // POST runs as its own coroutine, so this one ends after one frame without waiting for the
        // reply.
        StartCoroutine(POST(container));
        yield return null;
    }

    IEnumerator POST(JSONObject login)
    {
        string jsonString = login.ToString();
        byte[] postData = System.Text.Encoding.UTF8.GetBytes(jsonString);
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        Debug.Log("Sending login request");
        WWW www = new WWW("https://dispenser-placement.example/v3WS/v3TelnonoWS.asmx/VerifyUser", postData, headers);

        // Suspends until the request completes, whether it succeeded or failed.
        yield return www;
        Debug.Log("Text: " + www.text);

        JSONObject response = new JSONObject(www.text);
        Debug.Log("Response: " + response);

        if (response != null)
        {
            checkValidLogin(response);
        }

        if (www.error == null)
            Debug.Log("Post successful: " + www.text);
        else
            Debug.Log("Post failed: " + www.error);
    }

    void checkValidLogin(JSONObject response)
    {
        StopLoadingSpinner(); 
        string status;
        // Success needs a "d" object whose "Status" string is exactly "Success". Any other status,
        // a missing field or an unparsable reply goes to the error branch.
        if (JSONObject.TryGetFieldString(response.GetField("d"), "Status", out status) && status == "Success")
        {
			StartLoadingSpinner ();
            // The previous user is logged out before the new one is stored, so the cache update
            // starts from the new user.
            CacheManager.Instance.LogoutUser(true);
            SetActiveUser(response);
            StartCoroutine(CacheManager.Instance.StartUpdateCache());
            StartCoroutine(WaitForCache());
        }
        else
        {
            errorText.gameObject.SetActive(true);
            errorText.text = "Email or password wrong";
            reigsterErrorText.text = "Email or password wrong"; 
            // Hides the periods spinner started by StartLoadingSpinner, which StopLoadingSpinner
            // leaves active.
            periodController.gameObject.SetActive(false);  
        }
    }

    IEnumerator WaitForCache()
    {
        Debug.Log("Downloading the cache!");
        while (!CacheManager.Instance.cacheLoaded)
        {
            yield return null;
        }
        // When reached from the LoginAfterPopUP scene, this marks the login as successful and
        // returns to the scene saved under LastLevel. The key is read before it is deleted.
        if(Application.loadedLevelName == "LoginAfterPopUP")
        {
            PlayerPrefs.SetString(Holder.LoginTest, Holder.Success); 
            Application.LoadLevelAsync(PlayerPrefs.GetString(Holder.LastLevel)); 
            PlayerPrefs.DeleteKey(Holder.LastLevel); 
        }
        else
        {
            Application.LoadLevelAsync("Home");
            // PlayerPrefs are cleared after the Home load is started.
            PlayerPrefs.DeleteAll();
        }
    }

    /// <summary>
    /// Continues as the default user: the cache is refreshed for it and the flow goes through the
    /// same WaitForCache routing.
    /// </summary>
    public void backwithoutLogin()
    {
        CacheManager.Instance.SetDefaultUser();
        StartCoroutine(CacheManager.Instance.StartUpdateCache());
        StartCoroutine(WaitForCache());
    }

    void StartLoadingSpinner()
    {
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
        periodController.gameObject.SetActive(true);
        periodController.StartAnimation(); 
    }

    void StopLoadingSpinner()
    {
        // Only the Handheld indicator is stopped here; the periodController object stays active.
        Handheld.StopActivityIndicator(); 
    }

    void SetActiveUser(JSONObject response)
    {
        // Expects the reply's "d" object to carry FirstName and LastName fields, read as plain
        // strings.
        JSONObject userSection = response.GetField("d");
        string fName = userSection.GetField("FirstName").ToStringPlain();
        string lName = userSection.GetField("LastName").ToStringPlain();
        string email = string.Empty;
        string password = string.Empty;

        if (isRegisterLogin)
        {
            email = registerEmail;
            password = registerPassword;
        }
        else
        {
            email = emailaddress.text;
            password = this.password.text;
        }

        User newUser = new User(fName, lName, email, password);
        CacheManager.Instance.SetActiveUser(newUser);
    }
}
