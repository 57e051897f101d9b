/*
 * Drives a bottom bar of four toggles, each opening one menu panel together with an arrow
 * indicator and a gray overlay button, whose click handler clears every toggle and hides every
 * panel. Start finds the tagged Holder and hides all panels. After that, each click handler only
 * mirrors its toggle's current isOn state onto its own panel, arrow and overlay. The Holder's
 * fmxCheck flag chooses which color panel the third toggle shows.
 */
using UnityEngine;
using UnityEngine.UI;

public class BottomButtonUICu : MonoBehaviour
{
    private Holder holder;
    public Toggle toggleOne,toggleTwo,toggleThree,toggleFour;
    public Image arrowOne,arrowTwo,arrowThree,arrowFour;
    public Button grayOverlayButton;
    public GameObject systemMenu;
    public GameObject systemInfoMenu;
    public GameObject colorMenu;
    public GameObject patternMenu;
    public GameObject soapMenu;
    public GameObject fmxColorMenu;

    void Start()
    {
        holder = GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>();
        ResetMenus();
    }

    public void DismissMenusButton_Click()
    {
        // Clearing the toggles before ResetMenus keeps toggles and panels in agreement; ResetMenus
        // itself leaves the arrow images untouched.
        toggleOne.isOn = toggleTwo.isOn = toggleThree.isOn = toggleFour.isOn = false;
        ResetMenus();
    }

    private void ResetMenus()
    {
        systemMenu.SetActive(false);
        systemInfoMenu.SetActive(false);
        patternMenu.SetActive(false);
        systemInfoMenu.SetActive(false);
        colorMenu.SetActive(false);
        fmxColorMenu.SetActive(false);
        soapMenu.SetActive(false);
        grayOverlayButton.gameObject.SetActive(false);
    }

    public void ToggleOne_Click()
    {
        arrowOne.gameObject.SetActive(toggleOne.isOn);
        grayOverlayButton.gameObject.SetActive(toggleOne.isOn);
        systemMenu.SetActive(toggleOne.isOn);
        // The info panel is hidden whether the first toggle opens or closes.
        systemInfoMenu.SetActive(false);
    }

    public void ToggleTwo_Click()
    {
        arrowTwo.gameObject.SetActive(toggleTwo.isOn);
        grayOverlayButton.gameObject.SetActive(toggleTwo.isOn);
        patternMenu.SetActive(toggleTwo.isOn);
        systemInfoMenu.SetActive(false);
    }

    public void ToggleThree_Click()
    {
        // Both branches drive the same arrow and overlay; only the panel differs, with the FMX
        // color panel used when holder.fmxCheck is true.
        if(!holder.fmxCheck)
        {
            colorMenu.gameObject.SetActive(toggleThree.isOn);
            arrowThree.gameObject.SetActive(toggleThree.isOn);
            grayOverlayButton.gameObject.SetActive(toggleThree.isOn);
        }
        else
        {
            fmxColorMenu.gameObject.SetActive(toggleThree.isOn);
            arrowThree.gameObject.SetActive(toggleThree.isOn);
            grayOverlayButton.gameObject.SetActive(toggleThree.isOn);
        }
    }

    public void ToggleFour_Click()
    {
        soapMenu.gameObject.SetActive(toggleFour.isOn);
        arrowFour.gameObject.SetActive(toggleFour.isOn);
        grayOverlayButton.gameObject.SetActive(toggleFour.isOn);
    }
}
