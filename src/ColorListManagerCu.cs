/*
 * Applies cabinet and fascia color choices to the model of the current dispenser (LTX, ADX or
 * FMX-20) by picking textures whose names contain the part and the color, and shows the choice
 * with checkmarks. Each choice is recorded on the tagged Holder's sharePhotoData, and fascia
 * changes are passed to the PatternListManagerCu on the same object. Once both parts are chosen,
 * or only the fascia when the holder's fmxCheck is set, CustomizeScene is moved to the next menu
 * tab. Chrome fascia textures depend on the cabinet, so HandleChrome picks the fascia again after
 * a cabinet change. PopulateListForSystem sets the dispenser name, which selects the texture array
 * and renderers.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorListManagerCu : MonoBehaviour {

    /// <summary>
    /// Must equal one of the switch labels "LTX", "ADX" or "FMX-20"; any other value makes the
    /// Change methods and HandleChrome update no renderer.
    /// </summary>
    public string currrentDispenser = "LTX";
    public string currentCabinet = "Black";
    public string currentFascia = "Chrome";

    /// <summary>
    /// Set by ChangeCabinet and ChangeFacia and both cleared by NextMenu, so the menu advances once
    /// per completed pair of choices.
    /// </summary>
    private bool cabinetSet, fasciaSet;
    private PatternListManagerCu patternManager;

	public CustomizeScene customizeScene;
    public Texture[] texturesLTX,texturesADX,texturesFMX;
    public Renderer cabinetRendererLTX, cabinetRendererADX, cabinetRendererFMX, fasciaRendererLTX, fasciaRendererADX, fasciaRendererFMX;
	public GameObject[] cabinetCheckmarks, fasciaCheckmarks, fmxFasciaCheckmarks;
    public Image[] cabinetCheckBoxes, fasciaCheckBoxes, fmxCheckBoxes;
    /// <summary>
    /// Checkbox tints for the selected and unselected entries, set in the Inspector.
    /// </summary>
    [SerializeField]
    private Color inactiveColor;
    [SerializeField]
    private Color activeColor;

    private Holder holder;
    
    // Use this for initialization
    void Start ()
    {
        patternManager = GetComponent<PatternListManagerCu>();
    }
    
	public void PopulateListForSystem(string name){
        Debug.Log("Color - System: " + name);
		currrentDispenser = name;
    }
    
    /// <summary>
    /// Selects exactly one entry: the checkmark at index is shown and tinted active, and all others
    /// are hidden and tinted inactive; an index outside the array clears every entry.
    /// cabinetCheckBoxes must be at least as long as cabinetCheckmarks.
    /// </summary>
    public void CheckmarkCabinet(int index)
    {
        for (int i = 0; i < cabinetCheckmarks.Length; i++) {
			if (index == i) {
				cabinetCheckmarks[i].SetActive(true);
                cabinetCheckBoxes[i].color = activeColor;
			}
			else {
				cabinetCheckmarks[i].SetActive(false);
                cabinetCheckBoxes[i].color = inactiveColor;
			}
		}
    }

	public void CheckmarkFascia(int index){
        // Requires a GameObject tagged Holder with a Holder component; it is looked up again on
        // each call.
        holder = GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>();
        // fmxCheck picks which checkmark set is driven; in both sets the chosen index is stored in
        // holder.checkmarkIndex, and an out-of-range index leaves that value unchanged.
        if (!holder.fmxCheck) {
			for (int i = 0; i < fasciaCheckmarks.Length; i++) {
				if (index == i) {
					fasciaCheckmarks[i].SetActive(true);
                    fasciaCheckBoxes[i].color = activeColor;
                    holder.checkmarkIndex = i;
                }
				else {
					fasciaCheckmarks[i].SetActive(false);
                    fasciaCheckBoxes[i].color = inactiveColor;
                }
            }
		}
		else {
			for (int i = 0; i < fmxFasciaCheckmarks.Length; i++) {
				if (index == i) {
					fmxFasciaCheckmarks[i].SetActive(true);
                    fmxCheckBoxes[i].color = activeColor;
                    holder.checkmarkIndex = i;
                }
				else {
					fmxFasciaCheckmarks[i].SetActive(false);
                    fmxCheckBoxes[i].color = inactiveColor;
                }
            }
		}
    }

    /// <summary>
    /// For the current dispenser, the first texture whose name contains both "Cabinet" and color is
    /// applied; for example, "Black" on ADX applies the first ADX texture naming both. If none
    /// matches, the renderer keeps its texture.
    /// </summary>
    public void ChangeCabinet(string color)
    {
        holder = GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>();
        // When either capture check stored in PlayerPrefs equals Holder.Success, the
        // PatternListManagerCu reference is fetched again from this object.
        if (PlayerPrefs.GetString(Holder.ScreenCaptureCheck) == Holder.Success || PlayerPrefs.GetString(Holder.ShareCaptureCheck) == Holder.Success){
            patternManager = GetComponent<PatternListManagerCu>();
        }
        currentCabinet = color;
        holder.sharePhotoData.cabColor = color;
        switch (currrentDispenser)
        {
            case "LTX":
                foreach (Texture tex in texturesLTX)
                {
                    // Substring matches mean that array order decides which texture wins when
                    // several names contain both words.
                    if (tex.name.Contains("Cabinet") && tex.name.Contains(color))
                    {
                        cabinetRendererLTX.material.mainTexture = tex;
                        if(color == "Chrome")
                        {
                            HandleChrome();
                        }
                        break;
                    }
                }
                break;
            case "ADX":
                foreach (Texture tex in texturesADX)
                {
                    if (tex.name.Contains("Cabinet") && tex.name.Contains(color))
                    {
                        cabinetRendererADX.material.mainTexture = tex;
                        break;
                    }
                }
                break;
            case "FMX-20":
                foreach (Texture tex in texturesFMX)
                {
                    if (tex.name.Contains("Cabinet") && tex.name.Contains(color))
                    {
                        cabinetRendererFMX.material.mainTexture = tex;
                        break;
                    }
                }
                break;
        }
        // Runs after every cabinet change so that a chrome fascia switches to the chrome texture
        // named for the new cabinet; it does nothing unless currentFascia is "Chrome".
        HandleChrome();
        cabinetSet = true;
        // && binds tighter than ||, so this reads (cabinetSet && fasciaSet) || (fasciaSet &&
        // holder.fmxCheck); with fmxCheck a cabinet change advances only if a fascia was already
        // chosen.
        if(cabinetSet && fasciaSet || fasciaSet && holder.fmxCheck)
        {
            NextMenu();
        }
    }

    public void ChangeFacia(string color)
    {
        holder = GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>();
        Debug.Log("ChangeFascia: " + color);
        currentFascia = color;
        holder.sharePhotoData.fasciaColor = color;
        // Chrome is not looked up by color alone: HandleChrome picks the chrome fascia texture
        // that also names currentCabinet, while the search below skips any name containing
        // "Chrome".
        if(color == "Chrome")
        {
            HandleChrome();
        }
        else
        {
            switch (currrentDispenser)
            {
                case "LTX":
                    foreach (Texture tex in texturesLTX)
                    {
                        if (tex.name.Contains("Fascia") && !tex.name.Contains("Chrome") && tex.name.Contains(color))
                        {
                            fasciaRendererLTX.material.mainTexture = tex;
                            break;
                        }
                    }
                    break;
                case "ADX":
                    foreach (Texture tex in texturesADX)
                    {
                        if (tex.name.Contains("Fascia") && !tex.name.Contains("Chrome") && tex.name.Contains(color))
                        {
                            fasciaRendererADX.material.mainTexture = tex;
                            break;
                        }
                    }
                    break;
                case "FMX-20":
                    foreach (Texture tex in texturesFMX)
                    {
                        if (tex.name.Contains("Fascia") && !tex.name.Contains("Chrome") && tex.name.Contains(color))
                        {
                            fasciaRendererFMX.material.mainTexture = tex;
                            break;
                        }
                    }
                    break;
            }
        }
        if (PlayerPrefs.GetString(Holder.ScreenCaptureCheck) == Holder.Success || PlayerPrefs.GetString(Holder.ShareCaptureCheck) == Holder.Success){
            patternManager = GetComponent<PatternListManagerCu>();
        }
        // Only LTX and ADX pass the new fascia to the pattern manager; patternManager must already
        // be assigned, by Start or by the refresh above.
        if (currrentDispenser != "FMX-20"){
            patternManager.CheckFascia(currentFascia, false);
        }
        fasciaSet = true;
        // Same advance rule as in ChangeCabinet; for an FMX holder the fascia choice alone is
        // enough.
        if(cabinetSet && fasciaSet || fasciaSet && holder.fmxCheck)
        {
            NextMenu();
        }
    }
    
    private void HandleChrome()
    {
        if (currentFascia == "Chrome")
        {
            switch (currrentDispenser)
            {
                case "LTX":
                    foreach (Texture tex in texturesLTX)
                    {
                        if (tex.name.Contains("Fascia") && tex.name.Contains("Chrome") && tex.name.Contains(currentCabinet))
                        {
                            fasciaRendererLTX.material.mainTexture = tex;
                            break;
                        }
                    }
                    break;
                case "ADX":
                    foreach (Texture tex in texturesADX)
                    {
                        if (tex.name.Contains("Fascia") && tex.name.Contains("Chrome") && tex.name.Contains(currentCabinet))
                        {
                            fasciaRendererADX.material.mainTexture = tex;
                            break;
                        }
                    }
                    break;
                case "FMX-20":
                    foreach (Texture tex in texturesFMX)
                    {
                        if (tex.name.Contains("Fascia") && tex.name.Contains("Chrome") && tex.name.Contains(currentCabinet))
                        {
                            fasciaRendererFMX.material.mainTexture = tex;
                            break;
                        }
                    }
                    break;
            }
        }
    }

	/// <summary>
	/// Unchecks the second tab and opens the third tab (LTX, ADX) or the fourth tab (FMX-20) by
	/// setting its toggle and calling its click handler directly, then clears both flags for the
	/// next round.
	/// </summary>
	private void NextMenu(){
        if(currrentDispenser != "FMX-20")
        {
            customizeScene.toggleTwo.isOn = false;
            customizeScene.toggleThree.isOn = true;
            customizeScene.ToggleThree_Click();
            cabinetSet = false;
            fasciaSet = false;
        }
        else
        {
            customizeScene.toggleTwo.isOn = false;
            customizeScene.toggleFour.isOn = true;
            customizeScene.ToggleFour_Click();
            cabinetSet = false;
            fasciaSet = false;
        }
    }
}
