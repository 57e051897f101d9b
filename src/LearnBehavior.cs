using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LearnBehavior : MonoBehaviour
{
    [SerializeField]
    private ListBehavior list;

    [SerializeField]
    private GameObject selectButton;

    [SerializeField]
    private GameObject cancelButton;

    [SerializeField]
    private Animator shareAnimator;

    [SerializeField]
    private ShareControl shareControl;

    private bool selectMode;

    [SerializeField]
    private SoapButtonCu popupButton;

    private StaticDefaultPDFManager pdfManager;

    public void OnBack()
    {
        AssetManager.Instance.DestroyLoadedAssets();
        Application.LoadLevelAsync("Home");
    }

    public void Select()
    {
        selectMode = true;
        BroadcastMessage("ToggleSelectMode", true, SendMessageOptions.DontRequireReceiver);
        selectButton.SetActive(false);
        cancelButton.SetActive(true);
    }

    public void Cancel()
    {
        selectMode = false;
        BroadcastMessage("ToggleSelectMode", false, SendMessageOptions.DontRequireReceiver);
        selectButton.SetActive(true);
        cancelButton.SetActive(false);
    }

    void Awake()
    {
        StopLoadingSpinner();
        if (PlayerPrefs.GetString(Holder.ShareTest) == Holder.Success
            || PlayerPrefs.GetString(Holder.SnapTest) == Holder.Success
            || PlayerPrefs.GetString(Holder.LoginTest) == Holder.Success)
        {
            shareControl.UpdateDisplay();
        }
        var pdfList = AssetManager.Instance.GetPDFList();
        foreach (var pdfModel in pdfList)
        {
            if (pdfModel != null)
            {
                Texture2D newTex = AssetManager.Instance.GetPDFThumbnail(pdfModel);
                if (newTex != null)
                {
                    list.AddElement(pdfModel.pdfID, newTex, pdfModel.name, AssetManager.Instance.GetPDFPath(pdfModel));
                }
            }
        }

        pdfManager = GameObject.FindGameObjectWithTag("AssetManager")
                                                                .GetComponent
                                                                    <StaticDefaultPDFManager>();
        if (pdfManager != null)
            pdfManager.PrepDefaultPDFs();
    }

    public void clickShareButton()
    {
        List<PDFEntry> allEntries = list.GetSelected();

        var holder = GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>();
        foreach (var entry in allEntries)
        {
            holder.PDFList.Add(entry.Id);
            holder.pdfUrlList.Add(entry.location);
        }
        shareControl.UpdateDisplay();
        shareAnimator.SetTrigger("Share");
    }

    private void StopLoadingSpinner()
    {
#if UNITY_ANDROID || UNITY_IPHONE
        Handheld.StopActivityIndicator();
#endif
    }
}
