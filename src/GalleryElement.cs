/*
 * Represents one gallery thumbnail button. LoadImage and UnloadImage, called from
 * GalleryController.OnScroll, create and release its sprite through AssetManager, and LoadImage
 * also wires up the click handler and the timestamp text. A click either toggles selection,
 * keeping PhotoSceneController.activeElementCount in step and swapping the delete icon in the
 * ImageGallery scene, or enlarges the photo.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class GalleryElement : MonoBehaviour {

	private string name;
	public Image image;
	public Image favoriteImage;
	public Image selectedImage;
	public string date;
	public bool isSelected;

	[SerializeField] private Color inactiveColor;
	[SerializeField] private Color activeColor;
	[SerializeField] private PhotoSceneController sceneController;

	public PhotoModel photoModel;

	private Button button;
	private Text timestampText;
	[SerializeField] private Sprite buttonSprite;
	[SerializeField] private Sprite buttonSprite2;
	/// <summary>
	/// Set when this element is enlarged and cleared by PhotoSceneController.DismissEnlargedImage.
	/// GalleryController.SetFavorite uses it to find the enlarged element.
	/// </summary>
	public bool eleIsEnlarged;

	//toggle favorite icon on and off when clicked
	public void SetFavorite (bool state) {
		AssetManager.Instance.FavoritePhoto(photoModel, state);
		favoriteImage.enabled = state;
	}

	//set highlighting/border on or off
	public void SetSelected (bool state) {
		isSelected = state;

		if (state) {
			if (Application.loadedLevelName == Holder.ImageGallery) {
				GameObject.Find ("DeleteButtonX").GetComponent<Image> ().sprite = buttonSprite;
			}
			selectedImage.color = activeColor;
			sceneController.activeElementCount++;
		} else {
			selectedImage.color = inactiveColor;
			sceneController.activeElementCount--;
			// Once the last selection is cleared, the delete icon goes back to the second sprite.
			if (sceneController.activeElementCount < 1 && Application.loadedLevelName ==Holder.ImageGallery) {
				GameObject.Find ("DeleteButtonX").GetComponent<Image> ().sprite = buttonSprite2;
			}
		}

	}

	public void SetText () {
		timestampText = GetComponentInChildren<Text>();
		timestampText.text = AssetManager.GetCreationDate(photoModel.uniquePhotoID).ToString("G");
	}

    // Set on-click listeners for loading thumbnails and initializing the 'SelectElement' function
	public void SetListeners () {
		// Each component is looked up only when not already set, so serialized references are
		// kept.
		if (button == null) {
			button = GetComponent<Button>();
		}
		if (sceneController == null) {
			sceneController = GameObject.FindGameObjectWithTag("SceneController").GetComponent<PhotoSceneController>();
		}

		// LoadImage runs every time the element scrolls back into range. Clearing first stops one
		// click from stacking several handlers.
		button.onClick.RemoveAllListeners();

		button.onClick.AddListener(() => {
			ListenHandler();
		});
	}

    // Handles button-press behavior in different situations
    public void ListenHandler()
    {
        if (sceneController.isSelectMode)
        {
            SetSelected(!isSelected);
        }
        else
        {
            sceneController.EnlargeSelected(this);
            eleIsEnlarged = true;

        }
    }

    #region ImageLoading
    public void LoadImage()
    {
        Texture2D photoTexture = AssetManager.Instance.GetPhotoThumbnail(photoModel.uniquePhotoID);
        image.sprite = Sprite.Create(photoTexture, new Rect(0, 0, photoTexture.width, photoTexture.height), new Vector2(0.5f, 0.5f));
        SetListeners();
		SetText();
    }

    public void UnloadImage()
    {
        // A sprite made with Sprite.Create is destroyed explicitly rather than just dereferenced.
        // The null sprite also tells OnScroll to reload it later.
        Destroy(image.sprite);
        image.sprite = null;
        AssetManager.Instance.UnloadPhotoThumbnail(photoModel.uniquePhotoID);
    }
    #endregion
}
