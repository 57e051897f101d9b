using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using Prime31;


public class PhotoReview : MonoBehaviour
{
    public GameObject backgroundImageGO;
    public GameObject[] uiComponents;
    private string screenshotName = "ScreenshotName";

    void Start()
    {
		// The review screen is locked to portrait.
		Screen.orientation = ScreenOrientation.Portrait;
        Debug.Log("PHOTO REVIEW");
        backgroundImageGO.GetComponent<BackgroundImageSizeScript>().SetImageGUITexture(SingletonStore<SingletonManager>.Instance.screenshotTexture);
    }

    public void SaveButton_Click()
    {
        Holder holder = GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>();

        StartLoadingSpinner();
        SetUIComponentsActive(false);

        //to save on data usage, shrink the image to half its size
        Texture2D texture = SingletonStore<SingletonManager>.Instance.screenshotTexture;
        // The texture is resized in place and then saved. Example: 1080x1920 becomes 540x960; the
        // int cast truncates odd sizes.
        TextureScale.Bilinear(texture, (int)( 0.5* texture.width), (int) ( 0.5 * texture.height));

        // Tells the level loaded next that the capture step has finished.
        PlayerPrefs.SetString(Holder.ScreenCaptureCheck, Holder.Success);

        var uniquePhotoID = AssetManager.Instance.SavePhoto (texture, holder.sharePhotoData.brandName, holder.sharePhotoData.dispenserName, 
        	holder.sharePhotoData.fasciaColor, holder.sharePhotoData.cabColor, holder.sharePhotoData.pattern, holder.sharePhotoData.formula);

        // In the share preview the saved photo is queued, and the last level opens the share panel.
        if (Application.loadedLevelName == "SharePreview")
        {
            holder.ImageList.Add(uniquePhotoID);
            PlayerPrefs.SetString(Holder.ShareCaptureCheck, Holder.Success);
            PlayerPrefs.SetString(Holder.ShareTest, Holder.Success);
        }

        if (File.Exists(Application.persistentDataPath + "/" + SingletonStore<SingletonManager>.Instance.filename ))
        {
            // The first seven characters of pathToImage are dropped before the gallery copy.
            Prime31.EtceteraAndroid.saveImageToGallery(SingletonStore<SingletonManager>.Instance.pathToImage.Remove(0, 7), SingletonStore<SingletonManager>.Instance.filename);
        }
        else
        {
            Debug.Log("Image Not Available!");
        }

        LoadLastLevel();
        StopLoadingSpinner();
    }

    /// <summary>
    /// Checks every 0.25 s by starting a fresh coroutine until the file appears. It then copies it
    /// to the gallery, deletes it, restores the UI and leaves.
    /// </summary>
    private IEnumerator WaitForAndroidScreenCapture()
    {
        string fullPath = Application.persistentDataPath + "/" + screenshotName;

        // wait for the screenshot to save to disk
        yield return new WaitForSeconds(0.25f);

        // once the screenshot has finished writing to disk, save to the camera roll
        if (File.Exists(fullPath))
        {
            Prime31.EtceteraAndroid.saveImageToGallery(fullPath, screenshotName);
            File.Delete(fullPath);

            // reactivate all the UI components that were deactivated after the screenshot
            SetUIComponentsActive(true);

            LoadLastLevel();
        }
        // loop until the file path exists, this ensures that the screenshot will be added to the camera roll in the event that it still hasn't written to disk
        else
        {
            StartCoroutine(WaitForAndroidScreenCapture());
        }
    }

    private void SetUIComponentsActive(bool active)
    {
        foreach (GameObject gameObject in uiComponents)
        {
            gameObject.SetActive(active);
        }
    }

    public void CancelButton_Click()
    {
        StartLoadingSpinner();
        // Cancelling also marks the capture as handled, so the last level does not treat it as
        // pending.
        PlayerPrefs.SetString(Holder.ScreenCaptureCheck, Holder.Success);
        LoadLastLevel();
    }

    private void LoadLastLevel()
    {
        Application.LoadLevel(PlayerPrefs.GetString(Holder.LastLevel));
    }

    private void StartLoadingSpinner()
    {
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
        Handheld.StartActivityIndicator();
    }

    private void StopLoadingSpinner()
    {
        Handheld.StopActivityIndicator();
    }
}
