/*
 * Shows a guidelines panel whose texts are copied from a GuidelinesData component each time it
 * opens, then animates it in with "Show". Close plays "Dismiss".
 */
using UnityEngine;
using UnityEngine.UI;

public class GuideLinesController : MonoBehaviour
{

    [SerializeField]
    private Animator animator;
    bool isDisplayed;

    [SerializeField]
    private Text minOrderText;
    [SerializeField]
    private Text FMXText;
    [SerializeField]
    private Text ADXText;
    [SerializeField]
    private Text LTXText;

    [SerializeField]
    private Text leadTimeText;
    [SerializeField]
    private Text setupText;

    GuidelinesData data;
    [SerializeField]
    private GuidelinesData testData;
    void Start()
    {
        // data comes from the Inspector-assigned testData. Open relies on this having run, since
        // PopulateContent reads data's fields.
        data = testData;
    }

    public void Open()
    {
        PopulateContent(data);
        animator.SetTrigger("Show");
    }

    public void Close()
    {
        animator.SetTrigger("Dismiss");
    }

    void PopulateContent(GuidelinesData data)
    {
        minOrderText.text = data.minOrder;

        FMXText.text = data.FMX;
        ADXText.text = data.ADX;
        LTXText.text = data.LTX;

        leadTimeText.text = data.leadTime;
        setupText.text = data.setupFee;
    }
}
