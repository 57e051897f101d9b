/*
 * Represents a user with names, email, a private credential, and a chosen brand and region. It
 * converts to and from JSON and builds the UserData header object, which holds only the email and
 * credential and is added to outgoing JSON. A user created without arguments carries the DEFAULT
 * placeholder in every field, which IsDefaultUser detects.
 */
using UnityEngine;
using System;

// Rules: user name and credential CANNOT be empty or null.

public class User {
	
	//a couple consts
	public static string kUserHeaderKey = "UserData";
	static string kFirstNameField = "FirstName";
	static string kLastNameField = "LastName";
	static string kEmailField = "Email";
	static string kCredential = "Credential";
    static string kSelectedBrand = "SelectedBrand";
    static string kSelectedRegion = "SelectedRegion";
	static string kTelnonoDomain = "@telnono.example";
	static string defaultEmail = "DEFAULT";
	static string defaultCredential = "DEFAULT";
	
	public string firstName;
	public string lastName;
	public string email;
	string credential;
    public string selectedBrand;
    public string selectedRegion;
	
	// constructors
	public User() : this(defaultEmail, defaultEmail, defaultEmail, defaultCredential) {}
	/// <summary>
	/// Brand and region start empty and are filled only from JSON or by direct assignment.
	/// </summary>
	public User(string first, string last, string email, string password) {
		firstName = first;
		lastName = last;
		this.email = email;
		this.credential = password;
        this.selectedBrand = string.Empty;
        this.selectedRegion = string.Empty;
	}
	
	public User(JSONObject jo) {
		// Name, email and credential are read with .str, while brand and region are optional and
		// fall back to empty strings when missing.
		firstName = jo.GetField(kFirstNameField).str;
		lastName = jo.GetField(kLastNameField).str;
		email = jo.GetField(kEmailField).str;
		credential = jo.GetField(kCredential).str;
        if (jo.GetField(kSelectedBrand) != null)
        {
            selectedBrand = jo.GetField(kSelectedBrand).ToStringPlain();
        }
        else
        {
            selectedBrand = string.Empty;
        }

        if (!JSONObject.TryGetFieldString(jo, kSelectedRegion, out selectedRegion))
        {
            selectedRegion = string.Empty;
        }
	}
	
	public bool IsValidUser(){
		return !string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(credential);
	}
	
	public bool IsDefaultUser(){
		// Default means both email and credential equal the DEFAULT placeholder; the names are not
		// compared.
		return (!string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(credential)) && email == defaultEmail && credential == defaultCredential;
	}
	
	// add 'UserData' and the email + credential to a json
	public void AddUserHeaderTo(JSONObject target){
		// Only the inner object is copied across, so target gains a UserData field holding email
		// and credential; an invalid user adds nothing and logs an error.
		if ( IsValidUser() ){
			var jo = GetUserDataHeaderJSON().GetField(kUserHeaderKey);
			target.AddField(kUserHeaderKey, jo);
		}
		else {
			Debug.LogError("No Current User, or invalid email/credential");
		}
	}
	
	public JSONObject ToJSON() {
		// Returns null for an invalid user, so callers must check the result before using it.
		if (IsValidUser()) {
			var jsonUser = new JSONObject();
			jsonUser.AddField(kFirstNameField, firstName);
			jsonUser.AddField(kLastNameField, lastName);
			jsonUser.AddField(kEmailField, email);
			jsonUser.AddField(kCredential, credential);
            jsonUser.AddField(kSelectedBrand, selectedBrand);
            jsonUser.AddField(kSelectedRegion, selectedRegion);
			
			return jsonUser;
		}
		return null; // there will never be a thing called empty json.
	}
	
	public string GetUserDataHeader(){
		string header = string.Empty;
		if ( IsValidUser() ){
			header = GetUserDataHeaderJSON().ToString();
		}
		else {
			// An invalid user falls back to a fixed header that carries the placeholder email and
			// credential.
			header = "{\"UserData\":{\"Credential\":\"DEFAULT\",\"Email\":\"DEFAULT\"}}";
		}
		return header;
	}
	
	public JSONObject GetUserDataHeaderJSON(){
		JSONObject userInner = new JSONObject();
		userInner.AddField(kEmailField, email);		
		userInner.AddField(kCredential, credential);
		
		JSONObject dataRoot = new JSONObject();
		dataRoot.AddField(kUserHeaderKey, userInner);
		
		return dataRoot;
	}

    public bool CanSelectBrand()
    {
        // Brand choice is allowed only when email contains kTelnonoDomain; email must not be null
        // here.
        return (email.Contains(kTelnonoDomain));
    }
}
