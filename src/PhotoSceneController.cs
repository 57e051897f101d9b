/*
 * Drives the photo gallery scene. Awake builds the gallery through GalleryController and hides the
 * share popups according to PlayerPrefs flags, and Start wires the back button to Home. The
 * isSelectMode and isEnlarged flags are read by GalleryController and GalleryElement to decide
 * whether an action targets the selected thumbnails or the enlarged photo. EnlargeSelected and
 * DismissEnlargedImage work as a pair: enlarging loads the full photo and points the back button
 * at dismissal, and dismissing unloads that photo and restores Home navigation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

// Script attached to the PhotoScene object, handles scene navigation and clicks
public class PhotoSceneController : MonoBehaviour
{
	[SerializeField] private Animator animator;
	[SerializeField] private Image largeImage;
	[SerializeField] private GalleryController galleryController;

	public bool isSelectMode;
	public bool isEnlarged;

	[SerializeField] private Text selectButtonText;
	[SerializeField] private Button backButton;
	[SerializeField] private GameObject favButton;
	[SerializeField] private GameObject shareButton;
	[SerializeField] private GameObject deleteButton;
    [SerializeField] private Animator shareAnimator;
    [SerializeField] private Button popupButton;
    [SerializeField] private Button popupButton2;
    [SerializeField] private Button deleteButton2;

    [SerializeField] private GalleryElement enlargedElement;

    private string photoID;
    [SerializeField] private ShareControl shareControl;

	public string uniquePhotoIdEnlarged;
	/// <summary>
	/// Number of selected elements. GalleryElement.SetSelected raises and lowers it, and
	/// GalleryController.DeleteSelected resets it.
	/// </summary>
	public int activeElementCount = 0;


	// Use this for initialization
	void Awake () {
        // Done in Awake so the elements exist before GalleryController's Start runs its first load
        // pass.
        PopulateGallery();
        // Both popup buttons are hidden when the SnapTest or ShareTest flag holds Holder.Success.
        if (PlayerPrefs.GetString(Holder.SnapTest) == Holder.Success || PlayerPrefs.GetString (Holder.ShareTest) == Holder.Success) {
            shareControl.UpdateDisplay ();
            popupButton.gameObject.SetActive(false);
            popupButton2.gameObject.SetActive(false);
        }
        if (PlayerPrefs.GetString (Holder.LoginTest) == Holder.Success) {
            shareControl.UpdateDisplay ();
        }
	}

	// Sets listeners on start to prevent lag during gallery generation
	void Start () {
		backButton.onClick.AddListener(() => {
			LoadScene("Home");
		});
        StopLoadingSpinner();
	}

    #region LoadingSpinner
    void StopLoadingSpinner()
    {
        Handheld.StopActivityIndicator();
    }

    #endregion

    // Changes all of the elements to either include a selection box or regular gallery mode
    public void ToggleSelectState()
	{
		// Each call flips the mode, so the button text, the selection icons and the action buttons
		// are all derived from the new value.
		isSelectMode = !isSelectMode;
		SetSelectButtonText();
		
		galleryController.SetSelectIcons(isSelectMode);
		if (Application.loadedLevelName == Holder.ImageGallery) {
			favButton.SetActive (isSelectMode);
		}
		shareButton.SetActive(isSelectMode);
		deleteButton.SetActive(isSelectMode);
        // Leaving select mode clears GalleryController's favourite toggle state.
        if (!isSelectMode)
        {
            galleryController.ResetFavState();
        }
	}

	//Toggle button text will be the opposite of your current state.
	private void SetSelectButtonText () {
		string newText;
		if (isSelectMode) {
			newText = "Cancel";
		} else {
			newText = "Select";
		}

		selectButtonText.text = newText;
	}

    #region Enlarged Image Methods
    // Loads and populates GalleryElement in full-screen view
	public void EnlargeSelected(GalleryElement elementToEnlarge) {
		isEnlarged = true;
		uniquePhotoIdEnlarged = elementToEnlarge.photoModel.uniquePhotoID;
		SetBackButtonEvent();

		Texture2D photoTexture = AssetManager.Instance.GetPhoto(elementToEnlarge.photoModel.uniquePhotoID);
        // Stored separately so that DismissEnlargedImage unloads the same full-size photo.
        photoID = elementToEnlarge.photoModel.uniquePhotoID;

		largeImage.sprite = Sprite.Create(photoTexture, new Rect(0, 0, photoTexture.width, photoTexture.height), new Vector2(0.5f, 0.5f));
		enlargedElement = elementToEnlarge;
		// The Select button text is hidden while a photo is enlarged and shown again on dismiss.
		selectButtonText.enabled = false;

		animator.SetTrigger("EnlargeImage");
		shareButton.SetActive(true);
		favButton.SetActive(true);
	}

	// Dismisses the currently enlarged image
	public void DismissEnlargedImage() {
		isEnlarged = false;

		SetBackButtonEvent();
		selectButtonText.enabled = true;

		animator.SetTrigger("Dismiss");
		shareButton.SetActive(false);
		favButton.SetActive(false);

		// Assumes EnlargeSelected ran first, since enlargedElement is set only there.
		enlargedElement.eleIsEnlarged = false;
        AssetManager.Instance.UnloadPhoto(photoID);
	}

    //Apply different back button listeners depending on whether an image is enlarged or not
	private void SetBackButtonEvent () {
		// Cleared first so that the back button never triggers both dismissal and navigation.
		backButton.onClick.RemoveAllListeners();

		if (isEnlarged) {
			backButton.onClick.AddListener(() => {
				DismissEnlargedImage();
			});
		} else {
			backButton.onClick.AddListener(() => {
				LoadScene("Home");
			});
		}
	}
	#endregion

	private void LoadScene (string sceneName) {
        // Loaded assets are released before the scene changes.
        AssetManager.Instance.DestroyLoadedAssets();
		Application.LoadLevelAsync(sceneName);
	}

	private void PopulateGallery () {
		galleryController.PopulateGallery();
	}

    public void PopupCancel()
    {
        popupButton.gameObject.SetActive(false);
        popupButton2.gameObject.SetActive(false);
    }
}
