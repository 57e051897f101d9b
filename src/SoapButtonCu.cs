/*
 * Applies this button's soap texture to whichever of the renderer and window materials are
 * assigned. It then records the button object's name as the formula in the Holder's share data and
 * switches the soap toggle off.
 */
using UnityEngine;

public class SoapButtonCu : MonoBehaviour
{
	//DispenserName
	public string dispenserName;

	public Renderer renderer, window;

	public Texture2D texture;

	public CustomizeScene customizeScene;

	public void SetTexture()
	{
	    if (renderer)
	    {
	        renderer.material.mainTexture = texture;
	    }
	    if (window)
	    {
	        window.material.mainTexture = texture;
	    }

        GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>().sharePhotoData.formula = gameObject.name;
        customizeScene.toggleFour.isOn = false;
    }
}
