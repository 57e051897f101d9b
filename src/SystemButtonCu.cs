/*
 * Handles one system entry. Its info button swaps the system list for an info page filled with
 * this entry's logo, name and text, and the back button reverses that. SystemToggle_Click applies
 * a chosen system everywhere. It records the system in the Holder, sets fmxCheck and the pattern
 * menu, closes the system menu and opens the color menu. It then passes the name to the soap,
 * color and pattern lists and asks the camera to move.
 */
using UnityEngine;
using UnityEngine.UI;

public class SystemButtonCu : MonoBehaviour
{
    public Toggle systemToggle;
	public Button info;
    public Image system;
    public Image infoMenuLogo;

    public Image background;

    public Text systemName;
    public Text infoMenuHeader;

    public SystemModel systemModel;

    public GameObject systemMenu;
    public GameObject systemInfoMenu;
    public GameObject menuController;
    public GameObject customizeScene;
    public GameObject camera;
    [SerializeField]
    private GameObject patternMenu;
    [SerializeField]
    private Sprite[] colorSprites;

    public string infoText;
    [SerializeField]
    private Text textForInfo;
    [SerializeField]
    private Sprite infoLogoSprite;

    Color selectedColor = new Color(222f / 255f, 243f / 255f, 246f / 255f);

	public void InfoButton_Click()
	{
		systemMenu.gameObject.SetActive(false);
        systemInfoMenu.gameObject.SetActive(true);
        infoMenuLogo.sprite = infoLogoSprite;
	    infoMenuHeader.text = systemName.text;
	    textForInfo.text = infoText;
	}

    public void BackButton_Click()
    {
        systemMenu.gameObject.SetActive(true);
        systemInfoMenu.gameObject.SetActive(false);
    }

    public void SystemToggle_Click(string name)
    {
        var holder = GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>();
        holder.sharePhotoData.dispenserName = name;

        // "FMX-20" takes no pattern, so the stored pattern is cleared and the pattern menu is
        // hidden.
        if (name == "FMX-20")
        {
            holder.fmxCheck = true;
            holder.sharePhotoData.pattern = string.Empty;
            patternMenu.SetActive(false);
        }
        else
        {
            holder.fmxCheck = false;
            patternMenu.SetActive(true);
            // Back from the FMX-20, the pattern still on the model is kept again.
            PatternListManagerCu patternList = menuController.GetComponent<PatternListManagerCu>();
            if (patternList.currentPattern != "None")
            {
                holder.sharePhotoData.pattern = patternList.currentPattern;
            }
        }

        // fmxCheck is set above, before ToggleTwo_Click reads it, so the FMX-20 color menu or the
        // usual one is chosen to match this system.
        customizeScene.GetComponent<CustomizeScene>().toggleOne.isOn = false;
        customizeScene.GetComponent<CustomizeScene>().toggleTwo.isOn = true;
        customizeScene.GetComponent<CustomizeScene>().ToggleTwo_Click();

        // The soap, color and pattern lists get the name after the menu switch.
        // CustomizeScene.ResetModelFromHolder relies on the pattern list's dispenser being set
        // here before it calls ChangePattern.
        menuController.GetComponent<SoapListManagerCu>().PopulateListForSystem(name);
        menuController.GetComponent<ColorListManagerCu>().PopulateListForSystem(name);
        menuController.GetComponent<PatternListManagerCu>().PopulateListForSystem(name);
        camera.GetComponent<CameraController>().RequestMove(name);
    }
}
