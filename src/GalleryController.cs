/*
 * Builds and runs a scrolling photo gallery. PopulateGallery instantiates one GalleryElement per
 * photo from AssetManager, and OnScroll, attached to the scrollbar, loads thumbnails around the
 * visible window and unloads the rest. galleryElements is the list currently shown.
 * DisplayFavorites stashes the full list in backupGalleryElements and hides non-favourites, and
 * DisplayAll restores it, so the two alternate. Selecting, favouriting, deleting and sharing act
 * on the isSelected flags of shown elements, or on the enlarged photo while PhotoSceneController
 * reports one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine.Events;
using System.Linq;


public class GalleryController : MonoBehaviour {
	public List<GalleryElement> galleryElements;
	/// <summary>
	/// Holds the full list only while favourites are showing.
	/// </summary>
	public List<GalleryElement> backupGalleryElements;
	[SerializeField] private GameObject contentObject;
	[SerializeField] private GameObject galleryElementPrefab;
    [SerializeField] private PhotoSceneController sceneController;
    [SerializeField] private Scrollbar scrollbar;
    /// <summary>
    /// Flipped on every SetFavorite call and cleared by ResetFavState. While set, DeleteSelected
    /// also removes deleted elements from backupGalleryElements.
    /// </summary>
    bool favState = false;
    [SerializeField]private Sprite spriteX;

    [SerializeField] Button deleteButton;
    [SerializeField] Button favButton;
    [SerializeField] Button shareButton;
    bool favoritesVisible = false;

	[SerializeField]
	private Button deletePopup;

    /// <summary>
    /// Number of extra elements kept loaded on each side of the four-element visible window in
    /// OnScroll.
    /// </summary>
    int buffer = 8;
    /// <summary>
    /// Counts active elements. It is raised on populate and restore, lowered on hide and delete,
    /// and it bounds the last unload loop in OnScroll.
    /// </summary>
    int activeElementCount = 0;
    private UnityAction<float> scrollEvent;

	// Use this for initialization
	void Start () {
        // A value of 1 inverts to position 0, so the elements at the top get loaded before any
        // scroll event fires.
        OnScroll(1f);
	}

	public void PopulateGallery() {
		ClearGallery ();
		
		ReadOnlyCollection<PhotoModel> records = AssetManager.Instance.GetPhotoList();

		foreach (PhotoModel record in records) {
			GameObject element = CreateGalleryElement(record);		
			galleryElements.Add(element.GetComponent<GalleryElement>());
            activeElementCount++;
		}
        // Kept in a field so that RemoveScrollListener can detach the same delegate instance
        // later.
        scrollEvent = new UnityAction<float>(OnScroll);
        SetScrollListener();
	}

	public void ClearGallery() {

		if (galleryElements != null) {
			galleryElements.Clear();
            activeElementCount = 0;
		}

		// Destroys every instantiated element, including ones hidden by DisplayFavorites.
		foreach (Transform child in contentObject.transform) {
			Destroy(child.gameObject);
		}
	}

	public void SetSelectIcons(bool state) {
        if (favoritesVisible)
        {
            foreach (GalleryElement element in backupGalleryElements)
            {
                element.selectedImage.enabled = state;
            }
        }
        else
        {
            foreach (GalleryElement element in galleryElements)
            {
                element.selectedImage.enabled = state;
            }
        }
	}

	public void SetFavorite (bool state) {
        // The state argument is not used. Each targeted element flips its own favourite flag
        // instead, so mixed selections toggle in both directions.
        favState = !favState;
        if (sceneController.isEnlarged)
        {
            foreach (GalleryElement element in galleryElements)
            {
                if(element.eleIsEnlarged)
                {
                  element.SetFavorite(!element.photoModel.favorite);
                }
            }
        }
        else
        {
            foreach (GalleryElement element in galleryElements)
            {
                if (element.isSelected)
                {
                   element.SetFavorite(!element.photoModel.favorite);
                }
            }
        }
	}

    public void DisplayAll() {
        // All photos already show: backupGalleryElements holds nothing current.
        if (!favoritesVisible)
            return;
        RemoveScrollListener();
        // Unity reports destroyed objects as null, so elements deleted while favourites were
        // showing are dropped here.
        galleryElements = backupGalleryElements.Where(x => x != null).ToList<GalleryElement>();
        foreach (GalleryElement element in galleryElements)
        {
            if (!element.gameObject.activeInHierarchy)  
            {
                element.gameObject.SetActive(true);
                activeElementCount++;
            }
        }
        SetScrollListener();
        favoritesVisible = false;
    }

    public void DisplayFavorites() {
        // Favourites already show: galleryElements is not the full list to back up.
        if (favoritesVisible)
            return;
        RemoveScrollListener();
        // Both fields briefly refer to one list object. The next line gives galleryElements a
        // fresh list, so the backup stays complete.
        backupGalleryElements = galleryElements;
        galleryElements = new List<GalleryElement>();
        foreach (GalleryElement element in backupGalleryElements)
        {
            if (!element.photoModel.favorite)
            {
                element.gameObject.SetActive(false);
                activeElementCount--;
            }
            else
            {
                galleryElements.Add(element);
            }
        }
        SetScrollListener();
        favoritesVisible = true;
    }

    public void DeleteButton_Click() {
        deletePopup.gameObject.SetActive(true);

    }

    public void CancelDelete_Click () {
        deletePopup.gameObject.SetActive(false);
    }

    public void DeleteSelected() {
        List<GalleryElement> elementsToDelete = new List<GalleryElement>();
        // Matches are collected first because galleryElements cannot be modified while it is being
        // enumerated.
        foreach (GalleryElement element in galleryElements)
        {
            if (element.isSelected)
            {

                GameObject.Find("DeleteButtonX").GetComponent<Image>().sprite = spriteX;
                elementsToDelete.Add(element);
				activeElementCount--;
            }
        }

        foreach (GalleryElement element in elementsToDelete)
        {
            galleryElements.RemoveAt(galleryElements.IndexOf(element));
            if (favState)
            {
                backupGalleryElements.Remove(element);
            }
            AssetManager.Instance.DeletePhoto(element.photoModel.uniquePhotoID);
            Destroy(element.gameObject);
        }
		// Resets the scene controller's selection count, because the elements it counted are now
		// destroyed.
		sceneController.activeElementCount = 0;
        deletePopup.gameObject.SetActive(false);
    }

    public void shareSelected () {
        Holder holder = GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>();

        if (sceneController != null && sceneController.isEnlarged)
        {
			holder.ImageList.Add(sceneController.uniquePhotoIdEnlarged);
        }
        else
        {
            foreach (GalleryElement element in galleryElements)
            {
                if (element.isSelected)
                {
                    holder.ImageList.Add(element.photoModel.uniquePhotoID);
                }
            }
        }
        // Only in the SnapShot scene does sharing mark SnapTest as successful and return to the
        // level stored under Holder.LastLevel.
        if (Application.loadedLevelName == "SnapShot") {
            PlayerPrefs.SetString(Holder.SnapTest, Holder.Success);
            Application.LoadLevelAsync(PlayerPrefs.GetString (Holder.LastLevel));
            Debug.Log("Last Level Success");
        }

    }

    public void backToShare () {
        Holder holder = GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>();
        holder.ImageList.Clear();
        PlayerPrefs.SetString(Holder.SnapTest, Holder.Success);
        Application.LoadLevelAsync(PlayerPrefs.GetString(Holder.LastLevel));
    }
    
    public void ResetFavState() {
        favState = false;
    }

	private GameObject CreateGalleryElement(PhotoModel photoModel) 
	{
		var newObject = Instantiate(galleryElementPrefab);
		newObject.transform.SetParent(contentObject.transform);
		newObject.transform.localScale = new Vector3 (1f, 1f, 1f);

		var element = newObject.GetComponent<GalleryElement> ();
		element.photoModel = photoModel;

		if (element.photoModel.favorite)
			element.favoriteImage.enabled = true;
		
		return newObject;
	}

    private void RemoveScrollListener()
    {
        scrollbar.onValueChanged.RemoveListener(scrollEvent);
    }

    private void SetScrollListener()
    {
        scrollbar.onValueChanged.AddListener(scrollEvent);
    }

    // Loads and unloads images as the user scrolls through the gallery
    public void OnScroll(float position)
    {
        // ScrollView for some reason uses inverted position
        position = 1 - position;
        Debug.Log("Scroll Position: " + position);
        int topLim;
        int bottomLim;
        int numOfElements = galleryElements.Count;
        // Maps the position onto the index of the first visible element. Example: 20 elements at
        // position 0.75 gives (int)(0.75 * 16) = 12.
        int firstVisible = (int)(position * (numOfElements - 4));

        // Continuing the example, topLim is 12 - 8 = 4 and bottomLim is 12 + 3 + 8 = 23, which the
        // next lines clamp to 19.
        topLim = firstVisible - buffer;
        topLim = (topLim > 0) ? topLim : 0;
        bottomLim = firstVisible + 3 + buffer;
        bottomLim = (bottomLim < numOfElements) ? bottomLim : numOfElements - 1;

        GalleryElement element;
        // Load images
        for(int i = topLim; i <= bottomLim; i++)
        {
            element = galleryElements[i];
            // Only elements without a sprite are loaded, so repeated scroll events do not create
            // the same thumbnail again.
            if (element.image.sprite == null)
            {
                element.LoadImage();
            }
        }
        // Unload images above visible range
        for(int i = 0; i < topLim; i++)
        {
            element = galleryElements[i];
            element.UnloadImage();
        }
        // Unload images below visible range
        for(int i = bottomLim + 1; i < activeElementCount; i++)
        {
            element = galleryElements[i];
            element.UnloadImage();
        }
    }
}
