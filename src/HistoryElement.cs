using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One cell of the share history: a shared photo or sell sheet with its date, recipients and notes.
/// An empty uniquePhotoId marks a sell sheet.
/// </summary>
[RequireComponent(typeof(Button))]
public class HistoryElement : MonoBehaviour
{
    public Image image;
    public Image favoriteImage;
    public Image selectedImage;
    public bool isSelected;
    public string date;
    public string uniquePhotoId;
    public int pdfId;
    public string uniquePDFUrl;
    public string notes;
    public string email;

    [SerializeField] private Color inactiveColor;
    [SerializeField] private Color activeColor;
    [SerializeField] private Text dateText;
    [SerializeField] private Text emailText;
    [SerializeField] private Text notesText;
    [SerializeField] private ShareHistoryController historyController;

    private Button button;

    //toggle favorite icon on and off
    public void SetFavorite(bool state)
    {
        favoriteImage.enabled = state;
    }

    public void SetText()
    {
        dateText.text = date;
        emailText.text = email;
        notesText.text = notes;
    }

    // Set the on-click listener: select in select mode, otherwise enlarge a shared photo
    public void SetListeners()
    {
        // historyController is found in the scene when the instance has no reference assigned.
        if (button == null)
        {
            button = GetComponent<Button>();
        }
        if (historyController == null)
        {
            historyController = FindObjectOfType<ShareHistoryController>();
        }

        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => {
            ListenHandler();
        });
    }

    private void ListenHandler()
    {
        if (historyController.isSelectMode)
        {
            isSelected = !isSelected;
            selectedImage.color = isSelected ? activeColor : inactiveColor;
        }
        else if (!string.IsNullOrEmpty(uniquePhotoId))
        {
            historyController.EnlargeSelected(uniquePhotoId);
        }
    }
}
