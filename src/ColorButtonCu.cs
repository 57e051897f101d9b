/*
 * Handles a color toggle click by switching off toggleTwo on the CustomizeScene component attached
 * to the customizeScene object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorButtonCu : MonoBehaviour
{
    public Toggle colorToggle;
    public Image background;
    public Text colorName;
    public GameObject menuController;
    public GameObject customizeScene;
    public ColorCombination colorCombo;
    public Sprite color;
    private Color selectedColor = new Color(222f / 255f, 243f / 255f, 246f / 255f, 1f);
    private bool cabinetSet, fasciaSet;


    void Start()
    {
        
    }

    public void ColorToggle_Click()
    {
        // GetComponent runs on every click, so customizeScene must carry a CustomizeScene
        // component.
        customizeScene.GetComponent<CustomizeScene>().toggleTwo.isOn = false;
    }
}
