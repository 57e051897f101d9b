/*
 * Runs at startup and picks the first scene from the cached user. It first clears all PlayerPrefs.
 * A default user is re-set as default and sent to Login. A valid non-default user has the cache
 * refreshed and goes to Home once CacheManager reports cacheLoaded. Any other user only gets a log
 * message, and no scene loads.
 */
using UnityEngine;
using System.Collections;

public class LoginChecker : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
        PlayerPrefs.DeleteAll(); 
		Check(); 
	}
	
    void Check()
    {
		User activeUser = CacheManager.Instance.GetActiveUser (); 
		if (activeUser.IsDefaultUser()) 
		{
			CacheManager.Instance.SetDefaultUser (); 
			LoadLevel("Login"); 
		} 
		else if (!activeUser.IsDefaultUser () && activeUser.IsValidUser()) 
		{
			CacheManager.Instance.SetActiveUser (activeUser); 
            UpdateCache(); 
		}
		else 
		{
			Debug.Log("Failure Splash"); 
		}
    }

	private void UpdateCache()
	{
		StartCoroutine (CacheManager.Instance.StartUpdateCache ());
		// WaitForCache polls cacheLoaded each frame, so Home loads only after the update coroutine
		// finishes.
		StartCoroutine (WaitForCache ()); 
	}

	private IEnumerator WaitForCache()
	{
		while (!CacheManager.Instance.cacheLoaded) 
		{
			yield return null; 
		}
		LoadLevel ("Home"); 
	}

    private void LoadLevel(string levelName)
    {
        Application.LoadLevelAsync(levelName); 
    }
}
