/*
 * Highlights whichever of the All and Fav buttons was last clicked. Click listeners are added at
 * Start, and the Fav button's colours at that moment become the inactive look, while the active
 * look comes from the serialized block.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleControl : MonoBehaviour {

    [SerializeField]
    Button allButton;

    [SerializeField]
    Button favButton;

    ColorBlock inactiveColorBlock;

    [SerializeField]
    ColorBlock activeColorBlock;

    void Start()
    {
        SetOnClickListeners();
        // Captured before any click can happen, so it holds the button's starting colours.
        inactiveColorBlock = favButton.colors;
    }



    public void SetColorStates(PhotoToggleState toggleState)
    {
        if (toggleState == PhotoToggleState.All)
        {
            allButton.colors = activeColorBlock;
            favButton.colors = inactiveColorBlock;
        }
        else
        {
            allButton.colors = inactiveColorBlock;
            favButton.colors = activeColorBlock;
        }
    }

    ColorBlock SetColorBlock(Button button, Color color)
    {
        var newColorBlock = button.colors;
        newColorBlock.normalColor = color;
        newColorBlock.highlightedColor = color;
        newColorBlock.pressedColor = color;
        return newColorBlock;
    }

    void SetOnClickListeners()
    {
        allButton.onClick.AddListener(() => { SetColorStates(PhotoToggleState.All); });
        favButton.onClick.AddListener(() => { SetColorStates(PhotoToggleState.Fav); });
    }
}
