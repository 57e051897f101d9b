/*
 * Handles the Android back key, which Unity reports as Escape. On the Home scene or any scene
 * whose name contains "Login", the first release shows a toast and a second release while the
 * toast is up quits the app. On other scenes it stops the background camera on Show and Customize,
 * then loads Home asynchronously. Toast owns canClose, which is true only while the toast is
 * visible.
 */
using UnityEngine;
using System.Collections;

public class AndroidNativeControls : MonoBehaviour {

	private bool backButtonDown; 
    private bool canClose; 
	private Animator toastAnimator; 
	public float toastTime = 3f; 

	// Update is called once per frame
	void Update () 
	{
		if (Input.GetKeyDown (KeyCode.Escape)) 
		{
			// A release only counts after a press was seen here, so a key-up with no matching
			// key-down is ignored.
			backButtonDown = true; 
		}

		if (Input.GetKeyUp (KeyCode.Escape) && backButtonDown) 
		{
			if (Application.loadedLevelName == "Home" || Application.loadedLevelName.Contains("Login")) 
			{
                if (!canClose)
                {
                    // With canClose false, this shows the toast and opens the window for a second
                    // press to quit.
                    StartCoroutine(Toast());
                }
                else
                {
                    Application.Quit();                     
                }
			} 
			else if (!Application.loadedLevelName.Contains("Login"))
			{
				if(Application.loadedLevelName == "Show" || Application.loadedLevelName == "Customize")
				{
					BackgroundCamera bgCam = GameObject.FindGameObjectWithTag("BackgroundCam").GetComponent<BackgroundCamera>();
					if(bgCam != null){
						bgCam.StopBackground();
					}
				}
                Application.LoadLevelAsync("Home"); 
            }
			// Resetting here means each quit or navigation needs a fresh press-and-release pair.
			backButtonDown = false; 
		}

		if (Input.GetKeyDown (KeyCode.Menu)) 
		{
			Debug.Log("MENU BUTTON PRESSED!");
		} 
	}

	/// <summary>
	/// If the Toast-tagged object has no Animator, this ends without opening the quit window. With
	/// toastTime 3, a second back release within 3 seconds of the first quits the app.
	/// </summary>
	private IEnumerator Toast()
	{
		Animator animator = GameObject.FindGameObjectWithTag ("Toast").GetComponent<Animator>();
		if (animator == null) 
		{
			yield break; 
		}
        
        canClose = true; 
		animator.SetTrigger ("Show");

		yield return new WaitForSeconds (toastTime); 

		animator.SetTrigger ("Hide"); 
        canClose = false; 
    }
}
