/*
 * Fills the share panel from Holder's queued photos and sell sheets and from the active user, then
 * passes the recipient rows to AssetManager.Share. UpdateDisplay refreshes the labels, and
 * SendButton_Click calls it again once a share has gone out. Each call looks Holder up again
 * through its tag, so the panel keeps no queue of its own.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The share panel: shows what Holder has queued and who sends it, and sends the queued photos and
/// sell sheets to the recipients typed into its rows.
/// </summary>
public class ShareControl : MonoBehaviour
{
    [SerializeField]
    private Text senderText;

    [SerializeField]
    private Text photoCountText;

    [SerializeField]
    private Text sellSheetCountText;

    [SerializeField]
    private Text errorText;

    //one entry per recipient row, in the order AddRecipient reveals them
    [SerializeField]
    private InputField[] emailFields;

    [SerializeField]
    private InputField[] firstNameFields;

    [SerializeField]
    private InputField[] lastNameFields;

    [SerializeField]
    private InputField notesField;

    public void UpdateDisplay()
    {
        Holder holder = GetHolder();
        User sender = CacheManager.Instance.GetActiveUser();
        senderText.text = sender.firstName + " " + sender.lastName + " (" + sender.email + ")";
        // With three queued photos this reads "Photo(3)"; with none it reads just "Photo".
        photoCountText.text = holder.ImageList.Count > 0 ? "Photo(" + holder.ImageList.Count + ")" : "Photo";
        sellSheetCountText.text = holder.PDFList.Count > 0 ? "Sell Sheet(" + holder.PDFList.Count + ")" : "Sell Sheet";
        // A fresh display never shows the error left over from an earlier failed send.
        errorText.gameObject.SetActive(false);
    }

    public void SendButton_Click()
    {
        Holder holder = GetHolder();
        // The recipient lists are rebuilt from the rows on each click, so a failed attempt
        // followed by a retry does not add the same recipients twice.
        holder.EmailList.Clear();
        holder.fNameList.Clear();
        holder.lNameList.Clear();
        //a row counts once its e-mail is filled in
        for (int i = 0; i < emailFields.Length; i++)
        {
            // The name rows are read with the same index, so firstNameFields and lastNameFields
            // need at least as many entries as emailFields. A row whose e-mail is blank or only
            // spaces is skipped, along with its names.
            string email = emailFields[i].text.Trim();
            if (email != string.Empty)
            {
                holder.EmailList.Add(email);
                holder.fNameList.Add(firstNameFields[i].text.Trim());
                holder.lNameList.Add(lastNameFields[i].text.Trim());
            }
        }
        holder.shareNotes = notesField.text;

        User sender = CacheManager.Instance.GetActiveUser();
        string shareID = AssetManager.Instance.Share(holder.pdfUrlList, holder.PDFList, holder.ImageList,
            sender.firstName, sender.lastName, sender.email,
            holder.EmailList, holder.fNameList, holder.lNameList, holder.shareNotes);

        // An empty share id leaves the queue, the typed rows and the notes in place, so the user
        // can correct them and send again.
        if (string.IsNullOrEmpty(shareID))
        {
            errorText.gameObject.SetActive(true);
            errorText.text = "Add at least one recipient and one photo or sell sheet.";
            return;
        }
        // Holder is cleared first, so the UpdateDisplay call below reads the emptied counts and
        // hides the error.
        holder.Clear();
        ClearFields();
        UpdateDisplay();
    }

    private void ClearFields()
    {
        for (int i = 0; i < emailFields.Length; i++)
        {
            emailFields[i].text = string.Empty;
            firstNameFields[i].text = string.Empty;
            lastNameFields[i].text = string.Empty;
        }
        notesField.text = string.Empty;
    }

    private Holder GetHolder()
    {
        // Finds the object tagged "Holder", which the splash scene creates.
        return GameObject.FindGameObjectWithTag("Holder").GetComponent<Holder>();
    }
}
