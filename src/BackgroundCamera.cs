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
        Renderer background = GetComponent<Renderer>();
        if (background != null)
        {
            background.material.mainTexture = webCamTexture;
        }
        webCamTexture.Play();
    }

    public void StopBackground()
    {
        if (webCamTexture != null && webCamTexture.isPlaying)
        {
            webCamTexture.Stop();
        }
    }
}
