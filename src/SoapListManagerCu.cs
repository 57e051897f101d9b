/*
 * Shows only the soap buttons whose dispenserName equals the chosen system and hides the rest. The
 * buttons are collected from soapButtonMenu, inactive ones included.
 */
using UnityEngine;

public class SoapListManagerCu : MonoBehaviour
{
    public GameObject soapButtonMenu;

    public SoapButtonCu[] soapButtons;

    void Start()
    {
        GetSoapButtons();
    }

	public void PopulateListForSystem(string name)
	{
	    // After a capture, this method can run from CustomizeScene.Awake before this component's
	    // Start, so the buttons are collected here first.
	    if (PlayerPrefs.GetString(Holder.ScreenCaptureCheck) == Holder.Success ||
	        PlayerPrefs.GetString(Holder.ShareCaptureCheck) == Holder.Success)
	    {
	        GetSoapButtons();
	    }
        foreach (var btn in soapButtons)
		{
			btn.gameObject.SetActive(btn.dispenserName == name);
		}
	}

    void GetSoapButtons()
    {
        soapButtons = soapButtonMenu.GetComponentsInChildren<SoapButtonCu>(true);
    }
}
