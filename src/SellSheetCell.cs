/*
 * Holds one sell sheet row's name label, id, toggle and URL.
 */
using UnityEngine;
using UnityEngine.UI;


public class SellSheetCell : MonoBehaviour {
    public Text sellSheetName;
    public int sellSheetId;
    public Toggle toggle;
    public string sellSheetUrl;
}
