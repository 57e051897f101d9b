/*
 * Applies a chosen pattern to the current dispenser's model and moves the customize menus on to
 * the soap step. SystemButtonCu sets the dispenser through PopulateListForSystem. ChangePattern
 * stores the pattern in the Holder's sharePhotoData and then does one of two things. It either
 * blanks the pattern texture, or it picks a texture from the LTX or ADX array whose name holds
 * both the pattern and the color list's current fascia. Under "FMX-20", ChangePattern always
 * blanks the pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PatternListManagerCu : MonoBehaviour
{
    ColorListManagerCu colorManager;
    public CustomizeScene customizeScene;
    public Texture[] texturesLTX, texturesADX, texturesFMX;
    [SerializeField]
    private Texture2D blankTex;
    public Renderer rendererLTX, rendererADX, rendererFMX;

    public string currrentDispenser = "LTX";
    [HideInInspector]
    public string currentPattern = "None";

    public GameObject[] checkmarks;
    public Image[] checkBoxes;
    [SerializeField]
    private Color activeColor;
    [SerializeField]
    private Color inactiveColor;

    private static Dictionary<string, int> ds;

    private static Dictionary<string, int> dt;

    void Start()
    {
        // colorManager is only set here, so a ChangePattern call made before this Start runs has
        // to fetch it itself.
        colorManager = GetComponent<ColorListManagerCu>();
    }

    public void PopulateListForSystem(string name)
    {
        Debug.Log("Pattern - System: " + name);
        currrentDispenser = name;
    }

    public void Checkmark(int index)
    {
        for (int i = 0; i < checkmarks.Length; ++i)
        {
            // Only the matching index is marked and colored active, and an index outside the range
            // leaves every box inactive. checkBoxes needs at least as many entries as checkmarks.
            if (index == i)
            {
                checkmarks[i].SetActive(true);
                checkBoxes[i].color = activeColor;
            }
            else
            {
                checkmarks[i].SetActive(false);
                checkBoxes[i].color = inactiveColor;
            }
        }
    }

    public void ChangePattern(string pattern)
    {
        currentPattern = pattern;
        GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>().sharePhotoData.pattern = pattern;
        // "None", an empty string or the "FMX-20" dispenser all lead to a blank pattern texture.
        if (pattern == "None" || pattern == string.Empty || currrentDispenser == "FMX-20")
        {
            SetNone();
        }
        else
        {
            // After a capture, CustomizeScene.Awake calls this method before this component's
            // Start has run, so the color list is fetched here instead.
            if (PlayerPrefs.GetString(Holder.ScreenCaptureCheck) == Holder.Success ||
                        PlayerPrefs.GetString(Holder.ShareCaptureCheck) == Holder.Success)
            {
                colorManager = GetComponent<ColorListManagerCu>();
            }
            CheckFascia(colorManager.currentFascia, true);
        }
    }

    void SetNone()
    {
        Holder holder = GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>();
        // The Holder stores an empty pattern while currentPattern holds "None", which overwrites
        // the value ChangePattern has just written.
        holder.sharePhotoData.pattern = string.Empty;
        currentPattern = "None";
        switch (currrentDispenser)
        {
            case "LTX":
                rendererLTX.material.mainTexture = blankTex;
                break;

            case "ADX":
                rendererADX.material.mainTexture = blankTex;
                break;
            case "FMX-20":
                rendererFMX.material.mainTexture = blankTex;
                break;
            default:
                Debug.Log("Error SetNone");
                break;
        }

        NextMenu();
    }

    public void CheckFascia(string fasciaColor, bool isPatternChange)
    {
        switch (currrentDispenser)
        {
            case "LTX":
                foreach (Texture tex in texturesLTX)
                {
                    // Contains is a substring test, so the first texture in array order whose name
                    // holds both strings wins. If nothing matches, the current texture stays in
                    // place, and a dispenser with no case here changes nothing.
                    if (tex.name.Contains(currentPattern) && tex.name.Contains(fasciaColor))
                    {
                        rendererLTX.material.mainTexture = tex;
                        break;
                    }
                }
                break;

            case "ADX":
                foreach (Texture tex in texturesADX)
                {
                    if (tex.name.Contains(currentPattern) && tex.name.Contains(fasciaColor))
                    {
                        rendererADX.material.mainTexture = tex;
                        break;
                    }
                }
                break;
        }

        // Only a pattern change advances the menus. Passing false re-textures for a new fascia
        // without moving them.
        if (isPatternChange)
        {
            NextMenu();
        }
    }

    void NextMenu()
    {
        // Closes the pattern toggle and opens the soap toggle, then calls ToggleFour_Click
        // directly so the soap menu, arrow and overlay follow the toggle.
        customizeScene.toggleThree.isOn = false;
        customizeScene.toggleFour.isOn = true;
        customizeScene.ToggleFour_Click();
    }
}
