using UnityEngine;

/// <summary>
///This screen gets accessed from the SNAP button in the app. This screen allows you to take a snapshot of the product you have chosen to view.
/// </summary>
public class ShareAR : MonoBehaviour {

	public ShareAR()
	{
		
	}

	// Use this for initialization
	void Start () {
		// The snapshot screen is locked to portrait.
		Screen.orientation = ScreenOrientation.Portrait;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void CancelButton_Click()
	{
		//if pressed cancel go to show screen again
		Application.LoadLevel("Show");
	}

	public void SendButton_Click()
	{
		Debug.Log ("TODO: Complete stub.");
	}
}
