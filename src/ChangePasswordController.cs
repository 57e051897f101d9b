/*
 * Sends a password reset request for the entered email address and shows either an error message
 * or a confirmation popup, depending on the server reply. A forgot-password click builds a JSON
 * user record, wraps it under a UserData key and posts it as UTF-8 JSON from a coroutine. The
 * reply text is parsed, and its "d" field decides what the UI shows. Separately, connection events
 * keep a cached online flag current.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Text;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

public class ChangePasswordController : MonoBehaviour
{
    [SerializeField]
    private InputField emailaddress;
    [SerializeField]
    private Button popupButton;
    [SerializeField]
    private Text errorText;
    private bool connection;

    void Start()
    {
        // These handlers are added in Start and removed in OnDestroy, so the static events hold no
        // handler of this object once it is destroyed.
        InternetCheckEventHandler.ConnectionFound += UpdateStatus;
        InternetCheckEventHandler.ConnectionLost += UpdateStatus;
        // Reads the current state at start instead of waiting for the first event; the argument is
        // ignored.
        UpdateStatus(string.Empty);
    }

    void OnDestroy()
    {
        InternetCheckEventHandler.ConnectionFound -= UpdateStatus;
        InternetCheckEventHandler.ConnectionLost -= UpdateStatus;
    }

    public void UpdateStatus(string status)
	{
		// The status text is unused; the flag always comes from the net check.
		connection = InternetCheckEventHandler.IsNetVerified ();
	}

    public void ClickForgotPassword() {
        createChangePassword();
    }

    public void ClickOkPassword() { 
        popupButton.gameObject.SetActive(false);
    }

    public void createChangePassword()
    {
        // Only Email carries a value; the other fields are sent as empty strings.
        JSONObject post = new JSONObject(JSONObject.Type.OBJECT);
        post.AddField( "FirstName", string.Empty); // Might as well use "" as default value.
        post.AddField( "LastName", string.Empty);
        post.AddField( "Email", emailaddress.text );
        post.AddField( "credential", string.Empty );
        StartCoroutine(ConstructPOST(post));
    }

    IEnumerator ConstructPOST(JSONObject login)
    {
        // Nests the record so the body reads {"UserData":{...}}.
        JSONObject container = new JSONObject(JSONObject.Type.OBJECT);
        container.AddField("UserData", login);

        StartCoroutine(POST(container));
        yield return null;
    }

    IEnumerator POST(JSONObject login)
    {
        string jsonString = login.ToString();
        byte[] form = Encoding.UTF8.GetBytes(jsonString);
        // Content-Type to application/json
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        Debug.Log(login.Print(false));

        WWW www = new WWW("https://api.example/v3WS/v3TelnonoWS.asmx/ResetCredentials", form, headers);

        yield return www;
        JSONObject responseObject = new JSONObject(www.text);

        Debug.Log("Response: " + responseObject);
        if (responseObject != null)
        { 
        	checkValidUser(responseObject);
        }
        if (www.error == null)
        {
            Debug.Log("Post successful: " + www.text);
        }
        else
        {
            Debug.Log("Post failed: " + www.error);
        }
    }

    void checkValidUser(JSONObject response)
    {
        // Anything other than a "d" field equal to the plain string Success, including a missing
        // field, counts as failure.
        if (response.GetField("d") == null || response.GetField("d").ToStringPlain() != "Success")
        {
            errorText.gameObject.SetActive(true);
            errorText.text = "Password could not be reset.";
        }
        else { 
            

            errorText.gameObject.SetActive(false);
            popupButton.gameObject.SetActive(true);
        }
    }
}
