/*
 * Builds a simple dropdown of country names. At start, one button per configured name is created
 * under the content object, and then the panel is hidden. Toggling opens or closes the panel, and
 * choosing a country writes it to the header text and closes the panel again; GetText returns the
 * current choice.
 */
using UnityEngine;
using UnityEngine.UI;

public class CountryDropdownController : MonoBehaviour {

	[SerializeField]
	private Text topText;

	[SerializeField]
	private GameObject dropdownPanel;

	private bool isOpen;

	[SerializeField]
	private GameObject dropdownElementPrefab;

	[SerializeField]
	private GameObject dropdownContent;

	[SerializeField]
	private CanvasGroup contentCanvasGroup;

	[SerializeField]
	private string[] countryNames;

	// Use this for initialization
	void Start () {	
		PopulateDropdown();
	}
		

	public void PopulateDropdown()
	{
		foreach (var country in countryNames)
		{
			CreateDropdownElement(country);
		}
		dropdownPanel.SetActive(false);
	}

	public void ToggleState()
	{	
		// isOpen starts false, so the first toggle opens the panel; the canvas alpha follows the
		// same state.
		isOpen = !isOpen;
		dropdownPanel.SetActive(isOpen);


		if (isOpen)
		{
			contentCanvasGroup.alpha = 1;
		}
		else
		{
			contentCanvasGroup.alpha = 0;
		}
	}

	public void SetCountry(string countryName)
	{
		topText.text = countryName; 
		ToggleState();
	}

	private void CreateDropdownElement(string countryName)
	{
		
		GameObject dropObject = GameObject.Instantiate(dropdownElementPrefab);
		dropObject.transform.SetParent(dropdownContent.transform);
		dropObject.transform.localScale = new Vector3(1,1,1);

		dropObject.GetComponentInChildren<Text>().text = countryName;
		var button = dropObject.GetComponent<Button>();
		button.onClick.AddListener(()=> {SetCountry(countryName);});

	}

	public string GetText()
	{
		return topText.text;
	}

}
