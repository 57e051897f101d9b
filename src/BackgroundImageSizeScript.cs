/*
 * Fits a texture into this object's GUITexture so it covers the whole screen at its own aspect
 * ratio, centring it and letting the longer side overflow.
 */
using UnityEngine;

public class BackgroundImageSizeScript : MonoBehaviour
{
    public GUITexture imageGUITexture;

    // Resizes the background image according to the view of the device
	public void SetImageGUITexture(Texture texture)
	{
		var imageRatio = ((float)texture.width) / ((float)texture.height);
		var screenRatio = ((float)Screen.width) / ((float)Screen.height);

		float newWidth = texture.width * (((float)Screen.height) / ((float)texture.height));
		float newHeight = texture.height * (((float)Screen.width) / ((float)texture.width));

		imageGUITexture = gameObject.GetComponent<GUITexture>();

		// Example: a 1000x500 image (ratio 2) on a 1080x1920 screen (ratio 0.5625) takes the else
		// branch. It is drawn 3840 wide at x = -1380 and fills the height.
		if (imageRatio < screenRatio)
		{
			imageGUITexture.pixelInset = new Rect(0, (Screen.height - newHeight) / 2, Screen.width, newHeight);
		}
		else
		{
			imageGUITexture.pixelInset = new Rect((Screen.width - newWidth) / 2, 0, newWidth, Screen.height);
		}

		imageGUITexture.texture = texture;
	}
}
