/*
 * Holds one share record: its sender, a recipient list kept as three parallel lists (email, first
 * name and last name by index), notes, and a link to either a PDF or a photo. It can be built
 * empty, from parsed JSON, or from explicit values. ToJson writes it back under the same keys plus
 * the base model's last-modified, region and sent-to-server fields. GetShareType classifies the
 * share from which identifiers are filled, and Verify resolves the linked PDFModel or PhotoModel
 * through CacheManager to decide whether the share can be sent, refusing while its photo still
 * lacks a server URL.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

#region ShareModel
public class ShareModel : AModel
{
    /// <summary>
    /// Derived by GetShareType rather than read from JSON; Invalid is 0, so a default value counts
    /// as unclassified.
    /// </summary>
    public enum ShareType
    {
        Invalid = 0,
        PDF,
        Photo,
    }

    /// <summary>
    /// Field names used when reading and writing the JSON form of a share.
    /// </summary>
    public const string kShareID = "ID";
    public const string kUniqueShareID = "UniqueShareID";
    public const string kSenderFirstName = "SenderFirstName";
    public const string kSenderLastName = "SenderLastName";
    public const string kSenderEmail = "SenderEmail";

    public const string kEmail = "Email";
    public const string kFirstName = "FirstName";
    public const string kLastName = "LastName";
    public const string kNotes = "Notes";
    public const string kPdf = "PDFUrl";
    public const string kPdfID = "PDFID";
    public const string kPhotoUrl = "PhotoUrl";
    public const string kUniquePhotoID = "UniquePhotoID";
    public const string kUniqueID = "UniqueID";

	public int shareID;
    public string uniqueShareID;
    public string senderFirstName;
    public string senderLastName;
    public string senderEmail;
    /// <summary>
    /// Index i of emails, firstNames and lastNames together describes one recipient; ToJson writes
    /// them only when all three have the same length.
    /// </summary>
    public List<string> emails;
    public List<string> firstNames;
    public List<string> lastNames;
    public string notes;
	public string pdfUrl;
    public int pdfID;
	public string photoUrl;
    public string uniquePhotoID;
    public string uniqueID;
    private ShareType shareType;

    public ShareModel()
    {
        emails = new List<string>();
        firstNames = new List<string>();
        lastNames = new List<string>();
    }

    public ShareModel(JSONObject json) : base(json)
    {
        emails = new List<string>();
        firstNames = new List<string>();
        lastNames = new List<string>();
		// shareID is not read from the JSON, so a parsed share carries -1.
		shareID = -1;
        JSONObject.TryGetFieldString(json, kUniqueShareID, out uniqueShareID);
        JSONObject.TryGetFieldString(json, kSenderFirstName, out senderFirstName);
        JSONObject.TryGetFieldString(json, kSenderLastName, out senderLastName);
        JSONObject.TryGetFieldString(json, kSenderEmail, out senderEmail);

        JSONObject.TryGetFieldString(json, kNotes, out notes);
        JSONObject.TryGetFieldString(json, kPdf, out pdfUrl);
        pdfID = -1;
        JSONObject.TryGetFieldInt(json, kPdfID, out pdfID);
        JSONObject.TryGetFieldString(json, kPhotoUrl, out photoUrl);
        JSONObject.TryGetFieldString(json, kUniquePhotoID, out uniquePhotoID);

        uniqueID = string.Empty;



        JSONObject emailJson;
        JSONObject lastNameJson;
        JSONObject firstNameJson;

        JSONObject.TryGetField(json, kEmail, out emailJson);
        JSONObject.TryGetField(json, kLastName, out lastNameJson);
        JSONObject.TryGetField(json, kFirstName, out firstNameJson);

        // Recipients are copied only when all three fields are present JSON arrays of equal
        // length; otherwise the lists stay empty, and a count mismatch logs an error. Example: 2
        // emails, 2 first names and 1 last name log the counts "2 1 2" (email, last name, first
        // name).
        if(emailJson != null && 
            lastNameJson != null && 
            firstNameJson != null && 
            emailJson.IsArray && 
            lastNameJson.IsArray && 
            firstNameJson.IsArray)
        {
            int countEmail = emailJson.list.Count;
            int countLastName = lastNameJson.list.Count;
            int countFirstName = firstNameJson.list.Count;

            if(countEmail==countLastName && countEmail==countFirstName)
            {
                for(int i=0;i<countEmail;++i)
                {
                    // Each array element is turned into plain text with ToStringPlain before being
                    // stored.
                    emails.Add(json.GetField(kEmail).list[i].ToStringPlain());
                    firstNames.Add(json.GetField(kFirstName).list[i].ToStringPlain());
                    lastNames.Add(json.GetField(kLastName).list[i].ToStringPlain());
                }
            }
            else
            {
                Debug.LogError("ShareModel could not be created: recipient list count mismatch: " + countEmail + " " + countLastName + " " + countFirstName );
            }
        }
        // Computed once from the identifiers just read; later edits to the fields do not update
        // this field, although GetShareType can be called again.
        shareType = GetShareType();
    }
	
    /// <summary>
    /// The three lists are copied into new lists, so later changes to the caller's lists do not
    /// reach this model.
    /// </summary>
    public ShareModel(int shareID, 
                      string uniqueShareID, 
                      string senderFirstName, 
                      string senderLastName,
                      string senderEmail,
                      List<string> emails, 
                      List<string> firstNames, 
                      List<string> lastNames, 
                      string notes, 
                      string pdf,
                      int pdfID,
                      string photoUrl,
                      string uniquePhotoID,
                      string uniqueID,
                      DateTime lastModified)
    {
        this.uniqueShareID = uniqueShareID;
        this.senderFirstName = senderFirstName;
        this.senderLastName = senderLastName;
        this.senderEmail = senderEmail;
        this.emails = new List<string>(emails);
        this.firstNames = new List<string>(firstNames);
        this.lastNames = new List<string>(lastNames);
        this.notes = notes;
        this.pdfUrl = pdf;
        this.pdfID = pdfID;
        this.photoUrl = photoUrl;
        this.uniquePhotoID = uniquePhotoID;
        this.uniqueID = uniqueID;
        this.lastModified = lastModified;
        shareType = GetShareType();
    }

    /// <summary>
    /// Shares store their timestamp under DateTimeSent, while SoapModel and SystemModel use
    /// LastModified.
    /// </summary>
    public override string kLastModified
    {
        get { return "DateTimeSent"; }
    }

	public JSONObject ToJson()
	{
		JSONObject json = new JSONObject();
        // Recipient arrays are written only if the three lists line up; with mismatched counts the
        // JSON has no Email, FirstName or LastName field.
        if (emails.Count == firstNames.Count && emails.Count == lastNames.Count)
        {
            JSONObject jsonEmails = new JSONObject(JSONObject.Type.ARRAY);
            JSONObject jsonFirstNames = new JSONObject(JSONObject.Type.ARRAY);
            JSONObject jsonLastNames = new JSONObject(JSONObject.Type.ARRAY);
            for(int i=0;i<emails.Count;i++)
            {
                jsonEmails.Add(emails[i]);
                jsonFirstNames.Add(firstNames[i]);
                jsonLastNames.Add(lastNames[i]);
            }
            json.AddField(kEmail, jsonEmails);
            json.AddField(kFirstName, jsonFirstNames);
            json.AddField(kLastName, jsonLastNames);
        }
        json.AddField(kUniqueShareID, uniqueShareID);
        json.AddField(kSenderFirstName, senderFirstName);
        json.AddField(kSenderLastName, senderLastName);
        json.AddField(kSenderEmail, senderEmail);

        json.AddField(kNotes, notes);
        json.AddField(kPdf, pdfUrl);
        json.AddField(kPdfID, pdfID);
        json.AddField(kPhotoUrl, photoUrl);
        json.AddField(kUniquePhotoID, uniquePhotoID);
        json.AddField(kUniqueID, uniqueID);

        json.AddField(kLastModified, lastModified.ToString(CacheManager.dateTimeFormat));
        // Region is always written as the base class's global region constant.
        json.AddField(kRegion, kRegionGlobal);
        json.AddField(kSentToServer, sentToServer);

		return json;
	}

    public PhotoModel GetSharedPhotoModel()
    {
        // Returns the first cached photo with the same uniquePhotoID, or null when the ID is empty
        // or no cached photo matches.
        if (!string.IsNullOrEmpty(uniquePhotoID))
            return CacheManager.Instance.PhotoManager.Photos.FirstOrDefault(x => x.uniquePhotoID == uniquePhotoID);
        else
            return null;
    }

    public PDFModel GetSharedPDFModel()
    {
        return CacheManager.Instance.PDFManager.GetModelByUrlOrID(pdfUrl, pdfID);
    }

    /// <summary>
    /// Used to make sure shares can't send with a pending photo model push.
    /// </summary>
    public bool VerifyShareModel(bool ignorePendingPushCheck = true)
    {
        PDFModel pdfModel = GetSharedPDFModel();
        PhotoModel photoModel = GetSharedPhotoModel();

        // Checks run in order and the first failure returns false: no linked model in the cache,
        // then a pending photo upload (unless ignored), then no link fields at all, then a
        // type-specific Verify of the linked model.
        if (pdfModel == null && photoModel == null)
        {
            Debug.LogWarning("ShareModel has missing pdfs and photos! uniqueShareID: " + uniqueShareID);
            return false;
        }

        // Verify passes false, so there a share whose photo still lacks a server URL fails;
        // callers using the default true skip this check.
        if (IsPendingPhotoPush() && !ignorePendingPushCheck)
        {
            return false;
        }

        if (pdfUrl == null && photoUrl == null && string.IsNullOrEmpty(uniquePhotoID))
        {
            Debug.LogWarning("ShareModel invalid. no photo or pdf is linked. uniqueShareID: " + uniqueShareID);
            return false;
        }

        // Only PDF and Photo shares have the linked model's Verify applied; an Invalid type skips
        // this step and reaches true.
        if (GetShareType() == ShareType.PDF && (pdfModel == null || pdfModel.Verify() == false) ||
            GetShareType() == ShareType.Photo && (photoModel == null || photoModel.Verify() == false))
        {
            return false;
        }

        return true;
    }

    public bool IsPendingPhotoPush()
    {
        // A photo share is pending while it has a uniquePhotoID but photoUrl is still null; an
        // empty-string URL does not count as pending.
        if (!string.IsNullOrEmpty(uniquePhotoID) && photoUrl == null)
        {
            Debug.Log("ShareModel waiting for photo to be sent to server: uniquePhotoID: " + uniquePhotoID + "  uniqueShareID: " + uniqueShareID);
            return true;
        }
        return false;
    }
    /************
     * ShareType indicator is the uniquePhotoID string will be empty for PDF
     * */
    public ShareType GetShareType()
    {
        // Photo needs a uniquePhotoID and no pdfUrl; PDF needs a pdfUrl with both photo fields
        // empty. Example: pdfUrl and photoUrl set with no uniquePhotoID gives Invalid, as does a
        // share with nothing set.
        if(!string.IsNullOrEmpty(uniquePhotoID) && string.IsNullOrEmpty(pdfUrl))
        {
            return ShareType.Photo;
        }
        else if(!string.IsNullOrEmpty(pdfUrl) && string.IsNullOrEmpty(uniquePhotoID) && string.IsNullOrEmpty(photoUrl))
        {
            return ShareType.PDF;
        }
        else
        {
            return ShareType.Invalid;
        }
    }

    /// <summary>
    /// Stricter than VerifyShareModel's default because the pending photo upload check is enforced.
    /// </summary>
    public override bool Verify()
    {
        return VerifyShareModel(false);
    }
}
#endregion
