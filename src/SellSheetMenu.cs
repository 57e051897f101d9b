using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


/// <summary>
/// Populates the sell sheet menu with the available sell sheets when scrolling 
/// </summary>
public class SellSheetMenu : MonoBehaviour {

    public GameObject sellSheetCell;
    public Transform sellSheetListTransform;

	public Text sellSheetCountText;
    List<SellSheetCell> sellSheetCellList = new List<SellSheetCell>();

    private Holder holder;

   
	
	public SellSheetMenu( )
	{
	}

    void Start()
    {
        holder = GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>();
        //set the intial position of the sell sheet menu panel to be behind the canvas so we can animate it sliding on in from the left when we press the sell sheet button
        gameObject.GetComponent<RectTransform>().position = new Vector3(-gameObject.GetComponent<RectTransform>().rect.width, gameObject.transform.position.y, 0);
        PopulateSellSheetList();
    }

    //populate the sell sheet menu
    private void PopulateSellSheetList()
    {
        //gets the list of sell sheets from asset manager
        var sellSheetList = AssetManager.Instance.GetPDFList();

        // A null list leaves the menu empty.
        if (sellSheetList != null)
        {
            //For each sell sheet in the sell sheet list, create a sell sheet cell, initialize it and setup its fields accordingly
            foreach (PDFModel pdfModel in sellSheetList)
            {
                var newSellSheetCell = Instantiate(sellSheetCell);
                // The template cell may be inactive, so each copy is activated.
                newSellSheetCell.SetActive(true);
                newSellSheetCell.transform.SetParent(sellSheetListTransform);
                newSellSheetCell.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);

                var element = newSellSheetCell.GetComponent<SellSheetCell>();
                sellSheetCellList.Add(element);
                // Every ".pdf" in the name is removed for display.
                element.sellSheetName.text = pdfModel.name.Replace(".pdf", string.Empty);
                element.sellSheetId = pdfModel.pdfID;
                element.sellSheetUrl = pdfModel.pdfUrl;
            }
        }
        Debug.Log("PDFs Empty");
    }

    //Open the sell sheet menu - animation is performed by the 'SellSheetMenu' animator
    public void OpenSellSheetMenu()
    {
        gameObject.GetComponent<Animator>().SetBool("IsOpen", true);

        //Set sell sheet cells checked or unchecked based on Holder's list of selected sell sheets for sharing
        foreach (SellSheetCell sellSheetCell in sellSheetCellList)
        {
            // Cells are only checked here, never unchecked, so other cells keep their previous
            // toggle state.
            if (holder.PDFList.Contains(sellSheetCell.sellSheetId))
            {
                sellSheetCell.toggle.isOn = true;
            }
        }
    }

    public void CloseSellSheetMenu()
    {
        // Starts at the current queue size and is adjusted per change. Example: 2 queued, one
        // checked and one unchecked gives 2.
        int sellSheetCount = holder.PDFList.Count;
        //Set Holder's list of selected sell sheets to contain all <checked> sell sheet cells
        foreach (SellSheetCell sellSheetCell in sellSheetCellList)
        {			if (sellSheetCell.toggle.isOn && !holder.PDFList.Contains(sellSheetCell.sellSheetId))
            {
                {
                    holder.PDFList.Add(sellSheetCell.sellSheetId);
                    holder.pdfUrlList.Add(sellSheetCell.sellSheetUrl);
                    sellSheetCount++; 
                }
				 
            }
            else if (sellSheetCell.toggle.isOn == false && holder.PDFList.Contains(sellSheetCell.sellSheetId))
            {
                holder.PDFList.Remove(sellSheetCell.sellSheetId);
                holder.pdfUrlList.Remove(sellSheetCell.sellSheetUrl);
                sellSheetCount--;
            }
        }

        if(sellSheetCount > 0)
        {
            sellSheetCountText.text = "Sell Sheet(" + sellSheetCount + ")";
        }
        else{
            sellSheetCountText.text = "Sell Sheet";
        }

        gameObject.GetComponent<Animator>().SetBool("IsOpen", false);
    }

	//Same method as CloseSellSheetMenu() except unchecks checked sell sheet cells when closing so no changes are made
	public void cancelShellMenu(){

        foreach (SellSheetCell sellSheetCell in sellSheetCellList)
        {
            if (sellSheetCell.toggle.isOn)
            {
                sellSheetCell.toggle.isOn = false;
            }
            holder.PDFList.Remove(sellSheetCell.sellSheetId);
            holder.pdfUrlList.Remove(sellSheetCell.sellSheetUrl);
        }

        gameObject.GetComponent<Animator>().SetBool("IsOpen", false);
		sellSheetCountText.text = "Sell Sheet";
	}
}
