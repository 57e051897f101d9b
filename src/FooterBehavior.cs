/*
 * Shows or hides the footer's background image and all of its direct children together, starting
 * hidden, so the footer appears only while selection mode is on.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class FooterBehavior : MonoBehaviour {
    Image background;
    bool selectMode = false;

    // Use this for initialization
    public void Start () {
        background = this.GetComponent<Image>();
        background.enabled = selectMode;
    }

    public void InSelectionMode(bool selectMode)
    {
        this.selectMode = selectMode;
        background.enabled = selectMode;
        for (int i = 0; i < this.transform.childCount; i++)
        {
            this.transform.GetChild(i).gameObject.SetActive(selectMode);
        }
    }
}
