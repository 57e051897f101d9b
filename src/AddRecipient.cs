/*
 * Reveals one more row of recipient input fields on each call, three fields per row. The countnum
 * on the HolderObject's Holder serves as both the index of the next row and the number of rows
 * shown, and the add button is disabled once nine rows are visible.
 */
using UnityEngine;




using UnityEngine.UI;
using Prime31;

/// <summary>
/// This class adds the recipient iinput fields
/// </summary>

public class AddRecipient : MonoBehaviour {

    [SerializeField]
    private InputField[] inputFieldsE;
    [SerializeField]
    private InputField[] inputFieldsF;
    [SerializeField]
    private InputField[] inputFieldsL;
	[SerializeField]
	private Button AddRec;

    /// <summary>
    /// Sets a certain input field active based off countnum int in holder
    /// </summary>
    public void addRecipient()
    {
        // The three arrays are indexed in parallel, so each needs entries 0 to 8. For example,
        // with countnum 3, element 3 of each array is shown and countnum becomes 4.
        if (GameObject.Find("HolderObject").GetComponent<Holder>().countnum < 9)
        {
            inputFieldsE[GameObject.Find("HolderObject").GetComponent<Holder>().countnum].gameObject.SetActive(true);
            inputFieldsF[GameObject.Find("HolderObject").GetComponent<Holder>().countnum].gameObject.SetActive(true);
            inputFieldsL[GameObject.Find("HolderObject").GetComponent<Holder>().countnum].gameObject.SetActive(true);
            GameObject.Find("HolderObject").GetComponent<Holder>().countnum += 1;
        }
		// Checked after the increment, so the call that raises countnum to 9 greys the button out
		// at once.
		if (GameObject.Find ("HolderObject").GetComponent<Holder> ().countnum >= 9) 
		{
			AddRec.interactable=false;
			AddRec.gameObject.GetComponentInChildren<Text>().color = Color.gray ;
		}
    }

}
