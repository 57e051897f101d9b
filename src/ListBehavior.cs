/*
 * Fills a scroll list with PDF entries and reports which of them are selected. Each added element
 * is a prefab instance that gets a sprite built from the cover texture and is parented under the
 * content transform. Select mode is broadcast down to the entries, and GetSelected collects the
 * entries whose toggles are on.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;

public class ListBehavior : MonoBehaviour
{
    [SerializeField]
    private GameObject prefab;

    [SerializeField]
    private Transform content;

    public void Start()
    {
    }

    public void ToggleSelectMode(bool selectMode)
    {
        BroadcastMessage("InSelectionMode", selectMode, SendMessageOptions.DontRequireReceiver);
    }

    public void AddElement(int id, Texture2D pdfCover, string pdfTitle, string pdfLocation)
    {
        GameObject go = Instantiate(prefab);
        PDFEntryBehavior pdfBehavior = go.GetComponent<PDFEntryBehavior>();

        // The rect spans the whole texture, and the pivot is its centre.
        Sprite thumbnailSprite = Sprite.Create(pdfCover, new Rect(0,0,pdfCover.width,pdfCover.height),new Vector2(0.5f, 0.5f));
        pdfBehavior.SetContent(id, thumbnailSprite, pdfTitle, pdfLocation);
        pdfBehavior.transform.SetParent(content);
        pdfBehavior.transform.localScale = Vector3.one;
    }

    public List<PDFEntry> GetSelected()
    {
        List<PDFEntry> entryList = new List<PDFEntry>();
        var behaviorList = GetComponentsInChildren<PDFEntryBehavior>();

        foreach (var behavior in behaviorList)
        {
            if (behavior.IsSelected())
                entryList.Add(behavior.GetEntry());
        }

        return entryList;
    }
}
