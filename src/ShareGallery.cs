/*
 * Fills a content object with one history element per share that has a cached thumbnail, and keeps
 * the created HistoryElement components in historyElements for later bulk changes. Each refill
 * first empties that list and destroys every child of the content object. Select icons and
 * favorite marks are then applied across the list. The favorite value lives in one toggle shared
 * by all calls until ResetFavState sets it back to false.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.UI;

public class ShareGallery : MonoBehaviour
{
    public List<HistoryElement> historyElements;
    [SerializeField]
    private GameObject contentObject;

    [SerializeField]
    private GameObject historyElementPrefab;

    private bool favState = false;

    public void PopulateGallery(ReadOnlyCollection<ShareModel> shares)
    {
        this.ClearGallery();
        foreach (var share in shares)
        {
            // Shares without a thumbnail are skipped, so they never reach the list or the content
            // object.
            if (AssetManager.Instance.GetShareThumbnail(share) != null)
            {
                var historyObject = CreateHistoryElement(share);
                historyElements.Add(historyObject.GetComponent<HistoryElement>());
            }
        }
    }

    public void ClearGallery()
    {
        if (historyElements != null)
        {
            historyElements.Clear();
        }
        foreach (Transform child in this.contentObject.transform)
        {
            // Unity's Destroy takes effect at the end of the frame, so the old children still
            // exist while new ones are added in the same call.
            Destroy(child.gameObject);
        }
    }

    public void SetSelectIcons(bool state)
    {
        foreach (HistoryElement histElement in historyElements)
        {
            histElement.selectedImage.enabled = state;
        }
    }

    public void SetFavorite(bool state)
    {
        // Each call flips the shared value and writes it to the currently selected elements, so
        // two calls in a row first mark and then unmark them.
        favState = !favState;
        foreach (HistoryElement histElement in historyElements)
        {
            if (histElement.isSelected)
            {
                histElement.SetFavorite(favState);
            }
        }
    }

    public void ResetFavState()
    {
        favState = false;
    }

    GameObject CreateHistoryElement(ShareModel share)
    {
        var histObject = Instantiate<GameObject>(historyElementPrefab);
        histObject.transform.SetParent(contentObject.transform);
        // SetParent keeps the world transform by default, which rescales the object to fit the
        // parent; resetting the local scale to one undoes that.
        histObject.transform.localScale = new Vector3(1, 1, 1);
        var histElement = histObject.GetComponent<HistoryElement>();
        var thumbnail = AssetManager.Instance.GetShareThumbnail(share);
        if (thumbnail == null)
        {
            thumbnail = new Texture2D(2, 2);
        }
        var sprite = Sprite.Create(thumbnail, new Rect(0.0f, 0.0f, thumbnail.width, thumbnail.height), Vector2.zero);
        histElement.image.sprite = sprite;
        histElement.date = share.lastModified.ToString(CacheManager.dateTimeReadableFormat);
        histElement.uniquePhotoId = share.uniquePhotoID;
        histElement.pdfId = share.pdfID;
        histElement.uniquePDFUrl = share.pdfUrl;
        histElement.notes = share.notes;
        string emailString = string.Empty;
        bool firstEmail = true;
        // Joins the addresses with ", ", so ["A", "B"] becomes "A, B"; a share with no emails
        // leaves an empty string.
        foreach (var email in share.emails)
        {
            if (firstEmail)
            {
                emailString = email;
                firstEmail = false;
            }
            else
            {
                emailString = emailString + ", " + email;
            }
        }
        histElement.email = emailString;
        histElement.SetListeners();
        histElement.SetText();
        return histObject;
    }
}
