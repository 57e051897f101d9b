/*
 * Frees unused assets and forces a garbage collection before each level load, and again when a
 * scene starts. LoadLevel starts the handheld activity indicator only for "Customize", and Start
 * stops it.
 */
using UnityEngine;

public class SceneController : MonoBehaviour
{
	void Start()
	{
	    Resources.UnloadUnusedAssets();
	    System.GC.Collect();
	    StopLoadingSpinner();
	}

	public void ShowButton_Click()
	{
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        Application.LoadLevel("Show");
	}

    public void LoadLevel(string levelName)
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        if (levelName == "Customize")
        {
            StartLoadingSpinner();
        }
        // The load runs asynchronously and its operation object is not kept, so nothing here waits
        // for it.
        Application.LoadLevelAsync(levelName);
    }

    void StartLoadingSpinner()
    {
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
        Handheld.StartActivityIndicator();
    }

    void StopLoadingSpinner()
    {
        Handheld.StopActivityIndicator();
    }

}
