/*
 * Drives the share history page. On Awake it builds the gallery from the asset manager's share
 * list; it also toggles select mode, shows a single photo in an enlarged viewer, and sends the
 * chosen items to a tagged Holder before triggering the share animation. The back button's
 * listener is swapped whenever the enlarged state changes, so back closes the enlarged view first
 * and the whole page otherwise. isSelectMode controls the gallery's select icons and the share
 * button, and isEnlarged decides both the back action and what shareButton_Click collects.
 */
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.UI;

public class ShareHistoryController : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    [SerializeField]
    private ShareGallery galleryController;

    public bool isSelectMode = false;

    public bool isEnlarged = false;

    [SerializeField]
    private Text selectButtonText;

    [SerializeField]
    private Button backButton;

    [SerializeField]
    private GameObject shareButton;

    [SerializeField]
    private GameObject shareImagePrefab;

    [SerializeField]
    private GameObject shareEnlargeContent;

    [SerializeField]
    private Animator pageAnimator;

    [SerializeField]
    private Animator shareAnimator;

    [SerializeField]
    private ShareControl shareControl;

    private string elementID = string.Empty;

    private void Awake()
    {
        this.PopulateList(AssetManager.Instance.GetShareList());
    }

    private void Start()
    {
        // This is the initial back action; SetBackButtonEvent later replaces it by removing all
        // listeners.
        this.backButton.onClick.AddListener(() => { 
            this.DismissPage();
        });
    }

    public void ToggleSelectState()
    {
        this.isSelectMode = !this.isSelectMode;
        this.SetSelectButtonText();
        this.galleryController.SetSelectIcons(isSelectMode);
        this.shareButton.SetActive(this.isSelectMode);
        // Leaving select mode resets the gallery's favorite toggle, so the next favorite call
        // starts by marking.
        if (!this.isSelectMode)
        {
            this.galleryController.ResetFavState();
        }
    }

    private void SetSelectButtonText()
    {
        this.selectButtonText.text = this.isSelectMode == false ? "Select" : "Cancel";
    }

    public void EnlargeSelected(string imageToEnlargeID)
    {
        this.elementID = imageToEnlargeID;
        // isEnlarged must be set before SetBackButtonEvent, which reads it to pick the back
        // action.
        this.isEnlarged = true;
        this.SetBackButtonEvent();
        this.ClearEnlargedViewer();

        // A null ID still opens the viewer, empty, and leaves elementID null.
        if (imageToEnlargeID != null)
        {
            var image = AssetManager.Instance.GetPhoto(imageToEnlargeID); 
            var sprite = Sprite.Create(image, new Rect(0.0f, 0.0f, image.width, image.height), Vector2.zero);
            this.CreateShareImage(sprite);
        }

        this.shareButton.SetActive(true);
        this.animator.SetTrigger("Show");
    }

    private void ClearEnlargedViewer()
    {
        foreach (Transform child in this.shareEnlargeContent.transform)
        {
            Destroy(child.gameObject);
        }
    }

    public void DismissEnlargedImage()
    {
        this.isEnlarged = false;
        // The share button stays visible only if select mode is still on underneath the enlarged
        // view.
        this.shareButton.SetActive(isSelectMode);
        this.SetBackButtonEvent();
        this.animator.SetTrigger("Dismiss");
    }

    private void SetBackButtonEvent()
    {
        this.backButton.onClick.RemoveAllListeners();
        if (this.isEnlarged)
        {
            this.backButton.onClick.AddListener(() => { 
                this.DismissEnlargedImage();
            });
        }
        else
        {
            this.backButton.onClick.AddListener(() => { 
                this.DismissPage();
            });
        }
    }

    private void DismissPage()
    {
        this.pageAnimator.SetTrigger("Dismiss");
    }

    private void LoadScene(string sceneName)
    {
        Application.LoadLevelAsync(sceneName);
    }

    private void PopulateList(ReadOnlyCollection<ShareModel> shares)
    {
        this.galleryController.PopulateGallery(shares);
    }

    private void CreateShareImage(Sprite image)
    {
        var shareImage = Instantiate<GameObject>(this.shareImagePrefab);
        shareImage.transform.SetParent(shareEnlargeContent.transform);
        shareImage.transform.localScale = new Vector3(1, 1, 1);
        shareImage.GetComponent<Image>().sprite = image;
    }

    public void shareButton_Click()
    {
        // Requires a scene object tagged "Holder" that carries a Holder component.
        var holder = GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>();
        if (this.isEnlarged)
        {
            // In enlarged mode only the viewed photo is added, without the duplicate check used
            // below.
            holder.ImageList.Add(elementID);
        }
        else
        {
            foreach (var elem in this.galleryController.historyElements)
            {
                // An empty photo ID marks a PDF share. For example, a selected element with
                // uniquePhotoId "" adds its pdfId and URL, while one with "p1" adds "p1" unless
                // ImageList already holds it.
                if (elem.isSelected && elem.uniquePhotoId == string.Empty)
                {
                    holder.PDFList.Add(elem.pdfId);
                    holder.pdfUrlList.Add(elem.uniquePDFUrl);
                }
                else if (elem.isSelected && !holder.ImageList.Contains(elem.uniquePhotoId))
                {
                    holder.ImageList.Add(elem.uniquePhotoId);
                }
            }
        }
        this.shareControl.UpdateDisplay();
        this.shareAnimator.SetTrigger("Share");
    }
}
