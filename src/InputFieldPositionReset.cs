using UnityEngine;

public class InputFieldPositionReset : MonoBehaviour {

  
    public GameObject scrollRect;
    public GameObject scrollRect2;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
    //If your on input field callback reset scroll
	void Update () {
        // The reset repeats every frame while focused, holding both views at the top (1).
        if (gameObject.GetComponent<UnityEngine.UI.InputField>().isFocused)
        {
            ResetScrollview();
        }
	}

    //Method that resets the scroll to original ungrabbed position
    public void ResetScrollview()
    {
        scrollRect.GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition = 1;
        scrollRect2.GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition = 1;
    }

}
