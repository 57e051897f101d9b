/*
 * Four toggles each drive one menu, its arrow image and a shared gray overlay button, and each
 * click handler copies the toggle's isOn onto those objects. The overlay also works as a dismiss
 * target: DismissMenusButton_Click clears every toggle and hides every menu and the overlay. Start
 * hides everything, so the scene opens with no menu showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class BottomButtonsUICu : MonoBehaviour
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

    public GameObject brandMenu;
    public GameObject brandInfoMenu;
    public GameObject systemMenu;
    public GameObject systemInfoMenu;
    public GameObject colorMenu;
    public GameObject soapMenu;

    void Start ()
	{
        ResetMenus();
	}
	
	public void DismissMenusButton_Click()
	{
		// The chained assignment sets all four toggles to false in one statement. ResetMenus then
		// hides the menus and the overlay, but it leaves the arrow images as they are.
		toggleOne.isOn = toggleTwo.isOn = toggleThree.isOn = toggleFour.isOn = false;
        ResetMenus();
	}

    private void ResetMenus()
    {
        brandMenu.SetActive(false);
        brandInfoMenu.SetActive(false);
        systemMenu.SetActive(false);
        systemInfoMenu.SetActive(false);
        colorMenu.SetActive(false);
        soapMenu.SetActive(false);

        grayOverlayButton.gameObject.SetActive(false);
    }

    public void ToggleOne_Click()
    {
        arrowOne.gameObject.SetActive(toggleOne.isOn);
        grayOverlayButton.gameObject.SetActive(toggleOne.isOn);
        brandMenu.SetActive(toggleOne.isOn);
        // The info page is hidden whether the toggle turned on or off, so reopening the brand menu
        // starts on the list rather than on the info page.
        brandInfoMenu.SetActive(false);
    }

    public void ToggleTwo_Click()
	{
		arrowTwo.gameObject.SetActive(toggleTwo.isOn);
		grayOverlayButton.gameObject.SetActive(toggleTwo.isOn);
		systemMenu.SetActive(toggleTwo.isOn);
        systemInfoMenu.SetActive(false);
    }

	public void ToggleThree_Click()
	{
        colorMenu.gameObject.SetActive(toggleThree.isOn);
        arrowThree.gameObject.SetActive(toggleThree.isOn);
        grayOverlayButton.gameObject.SetActive(toggleThree.isOn);
	}

	public void ToggleFour_Click()
	{
		soapMenu.gameObject.SetActive(toggleFour.isOn);
		arrowFour.gameObject.SetActive(toggleFour.isOn);
		grayOverlayButton.gameObject.SetActive(toggleFour.isOn);
	}
}
