using UnityEngine;

public class InputFieldPosition : MonoBehaviour {

    public GameObject canvasRect;
    public GameObject scrollRect;
    public GameObject scrollRect2;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
    //when the input field is focused, move the scroll down so that keyboard does not cover up the input field
	void Update () {
        if (gameObject.GetComponent<UnityEngine.UI.InputField>().isFocused)
        {
            float canvasHeight   = canvasRect.GetComponent<RectTransform>().sizeDelta.y;
            float inputPosition  = gameObject.GetComponent<RectTransform>().anchoredPosition.y;

            // A normalized position of 1 is the top. Example: canvas 1920, input y -600 gives 1320
            // / 1920 + 0.05 = 0.7375.
            float scrollNormPos = (canvasHeight + inputPosition) / canvasHeight + 0.05f;

            scrollRect.GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition = scrollNormPos;
            scrollRect2.GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition = scrollNormPos;
        }
	}
}
