using UnityEngine;
using Prime31;

/// <summary>
/// This class gets called when there's an input field on gallery screen. 
/// </summary>
public class InputFieldNavigation : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// GetComponent runs every frame and needs an InputField on this GameObject.
		if (gameObject.GetComponent<UnityEngine.UI.InputField>().isFocused) 
		{
		}
		
	}
}
