/*
 * Runs the sign-up form. SuccessfulSubmit checks the connection flag, then validates fields in a
 * fixed order and stops at the first failure. It reveals that field's error image and prints a
 * message. Valid data is wrapped under "User" and POSTed as JSON to RegisterUser. The reply text
 * is matched by substring to show success or an error. backToHome instead switches to the default
 * user, refreshes the cache and loads Home.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using System;

public class RegisterViewController : MonoBehaviour {

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private Animator successanimator;

    [SerializeField]
    private Text signUpText;

    [SerializeField]
    private Text loginText;

    [SerializeField]
    private Text errorText;

    [SerializeField]
    private InputField firstName;

    [SerializeField]
    private InputField lastName;

    [SerializeField]
    private InputField EmailAddress;

    [SerializeField]
    private CountryDropdownController Country;

    /// <summary>
    /// Indexed 0 to 3 for first name, last name, email and country, so it needs at least four
    /// entries. They are shown and hidden by alpha only.
    /// </summary>
    [SerializeField]
    private Image[] errorImages; 

    [SerializeField]
    private Periods periodController; 

    private JSONObject registration;

    public GoogleAnalyticsV4 googleAnalytics;

    private bool connection;

    /// <summary>
    /// Only ever set to true, so after the first registration reply every later submit or dismiss
    /// also fires "DismissSu".
    /// </summary>
    private bool successScreen;

    [SerializeField]
    private PasscodeHandler passcodeHandler;

    void Start()
    {
        //Subscribe to event
        InternetCheckEventHandler.ConnectionFound += UpdateStatus;
        InternetCheckEventHandler.ConnectionLost += UpdateStatus;
        //Initialize the ConnectionStatus variable
        UpdateStatus(string.Empty);
        // Hides every error image at start, since they are shown by setting alpha to 1.
        errorTags();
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
  
    public void SubmitRegistration()
    {
        errorTags();
        signUpText.fontStyle = FontStyle.Bold;
        loginText.fontStyle = FontStyle.Normal;
        animator.SetTrigger("Register");
        if (successScreen == true)
        {
            successanimator.SetTrigger("DismissSu");
        }
    }

    private void errorTags()
    {
        foreach (Image element in errorImages)
        {
            element.color = SetColor(element.color, 0);
        }
    }

    public void DismissRegister()
    {
        signUpText.fontStyle = FontStyle.Normal;
        loginText.fontStyle = FontStyle.Bold;
        if (successScreen == true)
        {
            successanimator.SetTrigger("DismissSu");
        }
        animator.SetTrigger("Dismiss");
    }

    public void backToHome()
    {
        StartLoadingSpinner();
        Debug.Log("Set Default User");
        CacheManager.Instance.SetDefaultUser();
        // Stops this component's pending POST or WaitForCache before starting the cache update, so
        // an older coroutine cannot load a scene first.
        StopAllCoroutines();
        StartCoroutine(CacheManager.Instance.StartUpdateCache());
        StartCoroutine(WaitForCache());
    }

    IEnumerator WaitForCache()
    {
        Debug.Log("Loading Cache!");
        while (!CacheManager.Instance.cacheLoaded)
        {
            yield return null;
        }
        Debug.Log("Ima Done");
        // Loads Home synchronously, unlike the LoadLevelAsync calls elsewhere.
        Application.LoadLevel("Home");
    }

    public void SuccessfulSubmit()
    {
        if (connection == true)
        {
            if (validateEntryFields() == true)
            {
                createJSON();
            }
            else
            {
                // validateEntryFields has already printed the message and highlighted the field.
                return;
            }
        }
        else
        {
            errorText.text = "No internet connection.";
        }
    }

    private bool validateEmail()
    {
        // An empty field is rejected before the regex runs.
        if(EmailAddress.text == string.Empty)
        {
            return false;
        }
        string EmailValidationRegex = @"^(?("")("".+?(?<!\\)""@)|(([0-9a-zA-Z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-zA-Z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]*\.)+[a-zA-Z0-9][\-a-z0-9]{0,22}[a-zA-Z0-9]))$";
        return System.Text.RegularExpressions.Regex.IsMatch(EmailAddress.text, EmailValidationRegex);
    }

    private void errorPrint(string errorType)
    {
        errorText.text = errorType; 
    }

    public bool validateEntryFields()
    {
        // Clears all highlights first, so only the field that fails this time is shown.
        errorTags();
        if (firstName.text == string.Empty)
        {
            errorImages[0].color = SetColor(errorImages[0].color, 1);
            errorPrint("Please enter your first name"); 
            return false;
        }
        else if (lastName.text == string.Empty)
        {
            errorImages[1].color = SetColor(errorImages[1].color, 1);
            errorPrint("Please enter your last name"); 
            return false;
        }
        else if (!validateEmail())
        {
            errorImages[2].color = SetColor(errorImages[2].color, 1);
            errorPrint("Please enter Email Address"); 
            return false;
        }
        else if (Country.GetText() == "Country")
        {
            errorImages[3].color = SetColor(errorImages[3].color, 1);
            errorPrint("Please select your residence country"); 
            return false;
        }
        return true;
    }

    private Color SetColor(Color originalColor, float targetAlpha)
    {
        return new Color(originalColor.r, originalColor.g, originalColor.b, targetAlpha);
    }

    public void createJSON()
    {
        JSONObject registration = new JSONObject(JSONObject.Type.OBJECT);
        registration.AddField("FirstName", firstName.text);
        registration.AddField("LastName", lastName.text);
        registration.AddField("Email", EmailAddress.text);
        // The passcode handler gets the email before the request is sent, whatever the reply turns
        // out to be.
        passcodeHandler.SetEmail(EmailAddress.text); 
        StartCoroutine(ConstructPOST(registration)); 
    }

    IEnumerator ConstructPOST(JSONObject registration)
    {
        JSONObject container = new JSONObject(JSONObject.Type.OBJECT);
        container.AddField("User", registration);
        StartCoroutine(POST(container));
        yield return null;
    }

    IEnumerator POST(JSONObject registration)
    {
        string jsonString = registration.ToString();
        byte[] postData = System.Text.Encoding.UTF8.GetBytes(jsonString);
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        Debug.Log(registration.Print(false));
        WWW www = new WWW("https://dispenser-placement.example/v3WS/v3TelnonoWS.asmx/RegisterUser", postData, headers);
        yield return www;
        checkSuccessRegister(www.text);


        if (www.error == null)
        {
            Debug.Log("Post successful: " + www.text); 
        }     
        else
        {
            Debug.Log("Post failed: " + www.error);
            errorPrint(www.error); 
        }    
        www.Dispose();
    }

    private void checkSuccessRegister(string response)
    {
        successScreen = true; 
        // Tests for the substring "Sucess" exactly as written. The analytics event is sent only
        // when the current scene is Login.
        if (response.Contains("Sucess"))
        {
            if(Application.loadedLevelName == "Login")
            {
                GetComponent<PageAnalyticsController>().UserRegistered(); 
            }
            successanimator.SetTrigger("Success");
        }
        else if (response.Contains("Object reference not set to an instance of an object"))
        {
            errorPrint("Invalid email address");
            successanimator.SetTrigger("Success"); 
        }
        else
        {
            errorPrint("User already exists");
        }

        // Set after every branch, so the success animation plays even when "User already exists"
        // is printed.
        successanimator.SetTrigger("Success");
    }

    void StartLoadingSpinner()
    {
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
        periodController.gameObject.SetActive(true);
        periodController.StartAnimation(); 
    }
}
