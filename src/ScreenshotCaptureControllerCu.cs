/*
 * Captures the screen, waits for the image file to appear, loads it into a texture stored on the
 * SingletonManager instance, and then opens a review or share scene. Both buttons record
 * "Customize" as the last level before capturing. The objects listed in uiComponents are hidden
 * first so they stay out of the image.
 */
using System.Collections;
using System.IO;
using Prime31;
using UnityEngine;

public class ScreenshotCaptureControllerCu : MonoBehaviour
{
    public string screenshotName;

    public GameObject[] uiComponents;

    void TakeScreenCaptureForScene(string nextScene)
    {
        SetUIComponentsActive(false);
        Application.CaptureScreenshot(screenshotName);
        StartCoroutine(WaitForAndroidScreenCaptureForScene(nextScene));
    }

    IEnumerator WaitForAndroidScreenCaptureForScene(string nextScene)
    {
        string fullPath = Application.persistentDataPath + "/" + screenshotName;
        // The capture is written asynchronously, so the file is checked after half a second. If it
        // is absent, a fresh copy of this coroutine waits again.
        yield return new WaitForSeconds(0.5f);

        if (File.Exists(fullPath))
        {
            EtceteraAndroid.hideProgressDialog();
            var screenshotTexture = new Texture2D(8, 8, TextureFormat.ARGB32, false);
            var loopCount = 0;
            // The 8×8 placeholder changes size once LoadImage decodes the file. The loop therefore
            // retries, for at most 20 frames, while the file may still be incomplete.
            while (screenshotTexture.width == 8 && loopCount < 20)
            {
                var bytes = File.ReadAllBytes(fullPath);
                screenshotTexture.LoadImage(bytes);
                loopCount++;
                yield return null;
            }
            SingletonStore<SingletonManager>.Instance.screenshotTexture = screenshotTexture;
            Application.LoadLevelAsync(nextScene);
            // The file is deleted only after the texture has been loaded and the level load has
            // begun.
            File.Delete(fullPath);
        }
        else
        {
            StartCoroutine(WaitForAndroidScreenCaptureForScene(nextScene));
        }
    }

    public void ScreenCaptureButton_Click()
    {
        PlayerPrefs.SetString(Holder.LastLevel, "Customize");
        TakeScreenCaptureForScene("PhotoReview");
    }

    public void ShareButton_Click()
    {
        PlayerPrefs.SetString(Holder.LastLevel, "Customize");
        TakeScreenCaptureForScene("SharePreview");
    }

    void SetUIComponentsActive(bool active)
    {
        foreach (var component in uiComponents)
        {
            component.SetActive(active);
        }
    }
}
