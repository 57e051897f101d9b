/*
 * Plain text fields set in the Inspector and copied into the guidelines panel by
 * GuideLinesController.
 */
using UnityEngine;

public class GuidelinesData : MonoBehaviour
{
    public string minOrder;
    public string FMX;
    public string ADX;
    public string LTX;
    public string leadTime;
    public string setupFee;
}
