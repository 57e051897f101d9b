/*
 * Runs the customize screen's bottom menus and either restores or resets the dispenser model when
 * the scene opens. Awake reads PlayerPrefs flags. After a screen or share capture it rebuilds the
 * model from the Holder object's sharePhotoData; otherwise it shows the example screen, puts back
 * the default textures and starts fresh share data. It then decides whether to show the share
 * popup or run the share animation. Each toggle handler shows one menu plus an arrow and the gray
 * overlay. The pattern, soap and system buttons drive these handlers through toggleOne to
 * toggleFour. Holder is looked up by tag on every use.
 */
using Prime31;
using UnityEngine;
using UnityEngine.UI;

public class CustomizeScene : MonoBehaviour
{
    public Toggle toggleOne;
    public Toggle toggleTwo;
    public Toggle toggleThree;
    public Toggle toggleFour;
    public Image arrowOne;
    public Image arrowTwo;
    public Image arrowThree;
    public Image arrowFour;
    public Button grayOverlayButton;
    public GameObject patternMenu;
    public GameObject systemMenu;
    public GameObject systemInfoMenu;
    public GameObject colorMenu;
    public GameObject soapMenu, fmxColorMenu;
    [SerializeField] private GameObject exampleScreen;
    [SerializeField] private Animator shareAnimator;
    [SerializeField] private SystemButtonCu aSystemButton;
    [SerializeField] private PatternListManagerCu patternList;
    [SerializeField] private ColorListManagerCu colorList;
    [SerializeField] private SoapListManagerCu soapList;
    [SerializeField] private GameObject soapContent;

    [SerializeField] private Button popupButton;
    [SerializeField] private ShareControl shareControl;

    public GameObject camera;

    public Renderer cabinetRendererLTX;
    public Renderer cabinetRendererADX;
    public Renderer fasciaRendererLTX;
    public Renderer fasciaRendererADX;

    [SerializeField] private Texture2D cabinetDefaultTexLTX;
    [SerializeField] private Texture2D cabinetDefaultTexADX;
    [SerializeField] private Texture2D fasciaDefaultTexLTX;
    [SerializeField] private Texture2D fasciaDefaultTexADX;

    void Start()
    {
        // Stops the handheld activity indicator. SceneController starts one before loading a level
        // named "Customize".
        StopLoadingSpinner();
    }

    void Awake()
    {
        // Awake runs before any Start in the scene, so the menus are hidden and the model is
        // restored before other components run their own Start setup.
        ResetMenus();
        if (PlayerPrefs.GetString(Holder.ShareCaptureCheck) == Holder.Success ||
            PlayerPrefs.GetString(Holder.ScreenCaptureCheck) == Holder.Success)
        {
            exampleScreen.SetActive(false);
            // Either flag being Success is enough, and the model is then rebuilt from the data the
            // Holder kept before the capture scene was loaded.
            ResetModelFromHolder();
        }
        else
        {
            exampleScreen.SetActive(true);
            ResetModelColors();
            // The new share data takes the color list's current dispenser, fascia and cabinet,
            // with the two remaining arguments empty. ChangePattern, SystemToggle_Click and
            // SoapButtonCu.SetTexture later write into this object.
            GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>().sharePhotoData =
                new SharePhotoData(colorList.currrentDispenser, colorList.currentFascia, colorList.currentCabinet, string.Empty, string.Empty);
        }
        // Either share-test flag starts this block. A CancelCheck equal to Success suppresses both
        // the share display update and the "Share" animation trigger.
        if (PlayerPrefs.GetString(Holder.ShareTest) == Holder.Success ||
            PlayerPrefs.GetString(Holder.SnapTest) == Holder.Success)
        {
            Debug.Log("SHARE RESULT: " + PlayerPrefs.GetString(Holder.ShareTest));

            if (CacheManager.Instance.GetActiveUser().IsDefaultUser())
            {
                popupButton.gameObject.SetActive(true);
            }
            else
            {
                popupButton.gameObject.SetActive(false);
                //Check For Cancel
                if (PlayerPrefs.GetString(Holder.CancelCheck) != Holder.Success)
                {
                    shareControl.UpdateDisplay();
                }
            }
            //Check For Cancel
            if (PlayerPrefs.GetString(Holder.CancelCheck) != Holder.Success)
            {
                shareAnimator.SetTrigger("Share");
            }
        }

        // The cancel flag is removed at the end of every Awake, so a cancel affects only this one
        // scene load.
        PlayerPrefs.DeleteKey(Holder.CancelCheck);
    }

    public void DismissMenusButton_Click()
    {
        toggleOne.isOn = toggleTwo.isOn = toggleThree.isOn = toggleFour.isOn = false;
        ResetMenus();
    }

    private void ResetMenus()
    {
        patternMenu.SetActive(false);
        systemMenu.SetActive(false);
        systemInfoMenu.SetActive(false);
        colorMenu.SetActive(false);
        fmxColorMenu.SetActive(false);
        soapMenu.SetActive(false);

        // The overlay is shared by all the menus, so it is hidden here along with them.
        grayOverlayButton.gameObject.SetActive(false);
    }

    public void ToggleThree_Click()
    {
        arrowThree.gameObject.SetActive(toggleThree.isOn);
        grayOverlayButton.gameObject.SetActive(toggleThree.isOn);
        patternMenu.SetActive(toggleThree.isOn);
    }

    public void ToggleOne_Click()
    {
        arrowOne.gameObject.SetActive(toggleOne.isOn);
        grayOverlayButton.gameObject.SetActive(toggleOne.isOn);
        systemMenu.SetActive(toggleOne.isOn);
        // Opening or closing the system list always hides its info page, so the next opening
        // starts on the list.
        systemInfoMenu.SetActive(false);
    }

    public void ToggleTwo_Click()
    {
        Holder holder = GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>();
        // SystemButtonCu.SystemToggle_Click sets fmxCheck. "FMX-20" gets fmxColorMenu and every
        // other system uses colorMenu. Only the chosen menu is switched; the other keeps its
        // state.
        if (holder.fmxCheck)
        {

            fmxColorMenu.gameObject.SetActive(toggleTwo.isOn);
            arrowTwo.gameObject.SetActive(toggleTwo.isOn);
            grayOverlayButton.gameObject.SetActive(toggleTwo.isOn);
        }
        else
        {
            colorMenu.gameObject.SetActive(toggleTwo.isOn);
            arrowTwo.gameObject.SetActive(toggleTwo.isOn);
            grayOverlayButton.gameObject.SetActive(toggleTwo.isOn);
        }

    }

    public void ToggleFour_Click()
    {
        soapMenu.gameObject.SetActive(toggleFour.isOn);
        arrowFour.gameObject.SetActive(toggleFour.isOn);
        grayOverlayButton.gameObject.SetActive(toggleFour.isOn);
    }

    void StartLoadingSpinner()
    {
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
        Handheld.StartActivityIndicator();
    }

    void StopLoadingSpinner()
    {
        Handheld.StopActivityIndicator();
    }

    private void ResetModelFromHolder()
    {
        Holder holder = GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>();

        if (holder.sharePhotoData != null)
        {
            // SystemToggle_Click runs first because it records the dispenser, sets fmxCheck and
            // passes the name to the soap, color and pattern lists. ChangePattern then reads the
            // pattern list's dispenser to choose which renderer to change.
            aSystemButton.SystemToggle_Click(holder.sharePhotoData.dispenserName);

            colorList.CheckmarkFascia(holder.checkmarkIndex);
            colorList.ChangeCabinet(holder.sharePhotoData.cabColor);
            colorList.ChangeFacia(holder.sharePhotoData.fasciaColor);
            // "FMX-20" takes no pattern, so "None" is passed, which blanks the pattern texture
            // through SetNone.
            if (holder.sharePhotoData.dispenserName != "FMX-20")
            {
                patternList.ChangePattern(holder.sharePhotoData.pattern);
            }
            else
            {
                patternList.ChangePattern("None");
            }

            // Passing true includes inactive toggles, because the soap list hides the buttons that
            // belong to other dispensers.
            Toggle[] soapToggles = soapContent.GetComponentsInChildren<Toggle>(true);
            foreach (var soapToggle in soapToggles)
            {
                if (soapToggle.gameObject.name == holder.sharePhotoData.formula)
                {
                    // Setting isOn fires the toggle's value-change event on each change. Switching
                    // it on and then off therefore runs the listeners twice and leaves the toggle
                    // unselected.
                    soapToggle.isOn = true;
                    soapToggle.isOn = false;
                }
            }
        }
    }

    private void ResetModelColors()
    {
        // Renderer.material gives each renderer its own material instance, so only these four
        // renderers are reset to their default textures.
        cabinetRendererLTX.material.mainTexture = cabinetDefaultTexLTX;
        cabinetRendererADX.material.mainTexture = cabinetDefaultTexADX;
        fasciaRendererLTX.material.mainTexture = fasciaDefaultTexLTX;
        fasciaRendererADX.material.mainTexture = fasciaDefaultTexADX;
    }
}
