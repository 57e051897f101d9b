using UnityEngine;

/// <summary>
/// Shows the device camera's live picture behind the model, on this object's renderer.
/// </summary>
public class BackgroundCamera : MonoBehaviour
{
    private WebCamTexture webCamTexture;

    void Start()
    {
        webCamTexture = new WebCamTexture();
        GetComponent<Renderer>().material.mainTexture = webCamTexture;
        webCamTexture.Play();
    }

    public void StopBackground()
    {
        if (webCamTexture != null)
        {
            webCamTexture.Stop();
        }
    }
}
