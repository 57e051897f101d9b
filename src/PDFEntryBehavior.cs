/*
 * Drives one entry in the PDF list: it holds the entry's id, title and file path, shows its title
 * and cover, and swaps between an open button and a selection toggle when select mode changes.
 * Clicking opens the file through PDFViewer, and GetEntry packs the current state into a new
 * PDFEntry.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class PDFEntryBehavior : MonoBehaviour
{
    [SerializeField]
    private Toggle toggleComponent;

    [SerializeField]
    private Button buttonComponent;

    [SerializeField]
    private Image cover;

    [SerializeField]
    private Text titleField;

    private string pdfTitle;

    private string pdfLocation;

    private int Id;

    public void InSelectionMode(bool startSelecting)
    {
        toggleComponent.gameObject.SetActive(startSelecting);
        buttonComponent.gameObject.SetActive(!startSelecting);
    }

    public void OnClicked()
    {
        // Spaces are escaped so the path can be used as a URL.
        string filePath = pdfLocation.Replace(" ", "%20"); // for paths with spaces

        StartCoroutine(PDFViewer.ShowPDF(filePath));
    }

    private bool isPdfAvailable(string path)
    {
        return true;
    }

    public void SetContent(int Id, Sprite pdfCover, string pdfTitle, string pdfLocation)
    {
        this.Id = Id;

        titleField.text = pdfTitle;
        this.pdfTitle = pdfTitle;

        cover.sprite = pdfCover;

        // Ids above 7 ignore the given location and look up the path by id instead.
        if (Id > 7) this.pdfLocation = AssetManager.Instance.GetPDFPath(Id);
        else this.pdfLocation = pdfLocation;
    }

    public bool IsSelected()
    {
        return toggleComponent.isOn;
    }

    public PDFEntry GetEntry()
    {
        return new PDFEntry()
        {
            Id = this.Id,
            cover = cover.sprite,
            name = pdfTitle,
            location = pdfLocation
        };
    }
}
