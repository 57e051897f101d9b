/*
 * Keeps the list of recent shares for a manager that loads cached share records and sends new ones
 * to a web service. Share builds one ShareModel per PDF and per photo, queues them as a single
 * array in the push buffer, saves the buffer and adds the models to the list. PushData later posts
 * each queued entry, marks the shares in successful array entries as sent and saves the cache, and
 * re-queues any failed entries. Cached entries may be single records or arrays of records, and
 * ModelUpdateOrAdd replaces any share that has the same unique share ID.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

public class ShareManager : AModelManager {

    private List<ShareModel> recentShares;

    public ShareManager() : base() {
        deferProcessingSpecialCase = true;
        cacheFilename = "RecentShares.cache";
        recentShares = new List<ShareModel>();
        invalidFields.Add( "ID" );
    }

    public override string GetManagerName() {
        return "Share Manager";
    }

    /// <summary>
    /// Shares are keyed by UniqueShareID, not by ID.
    /// </summary>
    public override string GetKey() {
        return "UniqueShareID";
    }

    public override string GetModelField() {
        return "RecentShares";
    }

    public override string GetTimestampFieldname() {
        return "DateTimeSent";
    }

    public override string GetBackendMethodName() {
        return "GetRecentShares";
    }

    public ReadOnlyCollection<ShareModel> RecentShares
    {
        get {return recentShares.AsReadOnly();}
    }

    // AModelManager

    public override void ClearModels() {
        recentShares.Clear();
    }

    /// <summary>
    /// Scans a raw cache array for the first entry whose UniquePhotoID matches and returns that
    /// entry's UniqueShareID lookup result; later matches are not tried. A null cache or no match
    /// gives false with an empty ID.
    /// </summary>
    public bool TryGetPhotoShareID( JSONObject cacheObject, string uniquePhotoID, out string uniqueShareID ) {
        if ( cacheObject != null && cacheObject.list != null ) {
            string entryPhotoID = string.Empty;
            foreach ( JSONObject entry in cacheObject.list ) {
                if ( JSONObject.TryGetFieldString( entry, "UniquePhotoID", out entryPhotoID ) && entryPhotoID == uniquePhotoID ) {
                    return JSONObject.TryGetFieldString( entry, "UniqueShareID", out uniqueShareID );
                }
            }
        }
        uniqueShareID = string.Empty;
        return false;
    }

    /// <summary>
    /// Removes only the first share with the same unique share ID before adding the new model, so
    /// an update replaces the old share instead of duplicating it. A missing key field throws when
    /// ToStringPlain is called on null.
    /// </summary>
    public override void ModelUpdateOrAdd( JSONObject entry ) {
        JSONObject key = entry.GetField( GetKey() );
        string ID = key.ToStringPlain();
        ShareModel toRemoveModel = null;
        foreach ( ShareModel share in recentShares ) {
            if ( share.uniqueShareID == ID ) {
                toRemoveModel = share;
                break;
            }
        }
        if ( toRemoveModel != null ) {
            recentShares.Remove( toRemoveModel );
        }
        InitModelFromCache( entry );
    }

    public override void InitModelFromCache( JSONObject cachedModel ) {
        ShareModel share = new ShareModel( cachedModel );
        recentShares.Add( share );
    }

    /// <summary>
    /// Returns the first share's ID, or an empty string when the PDF URL and PDF ID lists differ in
    /// length. Later shares take the following IDs in sequence, so three items use the first ID and
    /// the next two. If either PDF list is null, PDFs are skipped.
    /// </summary>
    public string Share( List<string> pdfUrlList, List<int> pdfIDList, List<string> uniquePhotoIDList, string senderFirstName, string senderLastName, string senderEmail, List<string> destinationEmails, List<string> destinationFirstNames, List<string> destinationLastNames, string message ) {
        if ( pdfUrlList != null && pdfIDList != null && pdfUrlList.Count != pdfIDList.Count ) {
            Debug.LogError( "Invalid share! no share generated. pdfUrlList and pdfIDList must have same number of elements. Respectively: " + pdfUrlList.Count + " and " + pdfIDList.Count );
            return string.Empty;
        }
        string uniqueShareID = AssetManager.GenerateUniqueID();
        string firstShareID = uniqueShareID;
        // All shares from one call carry this same timestamp.
        DateTime timestamp = DateTime.Now;
        JSONObject sharesJson = new JSONObject( JSONObject.Type.ARRAY );
        List<ShareModel> newShares = new List<ShareModel>();

        if ( pdfIDList != null && pdfUrlList != null ) {
            for ( int i = 0; i < pdfIDList.Count; i++ ) {
                ShareModel share = CreateShareModelEntry( uniqueShareID, pdfUrlList[i], pdfIDList[i], string.Empty, senderFirstName, senderLastName, senderEmail, destinationEmails, destinationFirstNames, destinationLastNames, message, timestamp );
                if ( share == null ) {
                    Debug.LogError( "Error creating a new share model! Not added for uniqueShareID: " + uniqueShareID );
                }
                else {
                    sharesJson.Add( share.ToJson() );
                    newShares.Add( share );
                    // The ID advances only after a share is created, so a failed item does not use
                    // up an ID.
                    uniqueShareID = AssetManager.IncrementUniqueIDSequence( uniqueShareID );
                }
            }
        }

        if ( uniquePhotoIDList != null ) {
            foreach ( string uniquePhotoID in uniquePhotoIDList ) {
                ShareModel share = CreateShareModelEntry( uniqueShareID, string.Empty, -1, uniquePhotoID, senderFirstName, senderLastName, senderEmail, destinationEmails, destinationFirstNames, destinationLastNames, message, timestamp );
                if ( share == null ) {
                    Debug.LogError( "Error creating a new share model! Not added for uniqueShareID: " + uniqueShareID );
                }
                else {
                    sharesJson.Add( share.ToJson() );
                    newShares.Add( share );
                    uniqueShareID = AssetManager.IncrementUniqueIDSequence( uniqueShareID );
                }
            }
        }

        // The whole batch is queued as one array under newMultiShare, which is why SendPushBuffer
        // and CreateObjectsFromCache treat arrays as groups. An empty array is still queued when
        // every item fails or no items are given.
        pushBuffer.AddField( "newMultiShare", sharesJson );
        SavePushBuffer();
        foreach ( ShareModel share in newShares ) {
            recentShares.Add( share );
        }
        return firstShareID;
    }

    private ShareModel CreateShareModelEntry( string uniqueShareID, string pdfUrl, int pdfID, string uniquePhotoID, string senderFirstName, string senderLastName, string senderEmail, List<string> destinationEmails, List<string> destinationFirstNames, List<string> destinationLastNames, string message, DateTime timestamp ) {
        // A PDF share passes an empty photo ID, and a photo share passes -1 as its PDF ID. Exactly
        // one of the two lookups must match, otherwise null is returned.
        PDFModel pdf = CacheManager.Instance.PDFManager.Pdfs.FirstOrDefault( x => x.pdfID == pdfID );
        PhotoModel photo = CacheManager.Instance.PhotoManager.Photos.FirstOrDefault( x => x.uniquePhotoID == uniquePhotoID );

        if ( ( pdf == null && photo == null ) || ( pdf != null && photo != null ) ) {
            Debug.LogError( "Invalid share. Could find neither PDF nor Photo by respective IDs: " + pdfID + " photo: " + uniquePhotoID );
            return null;
        }
        if ( pdf != null ) {
            // The PDF URL comes from the cached PDF model, not from the pdfUrl argument.
            return new ShareModel( -1, uniqueShareID, senderFirstName, senderLastName, senderEmail, destinationEmails, destinationFirstNames, destinationLastNames, message, pdf.pdfUrl, pdfID, string.Empty, string.Empty, message, timestamp );
        }
        if ( photo != null ) {
            // Photo shares carry the photo's screenshot URL as their photo URL.
            return new ShareModel( -1, uniqueShareID, senderFirstName, senderLastName, senderEmail, destinationEmails, destinationFirstNames, destinationLastNames, message, string.Empty, -1, photo.screenshotUrl, uniquePhotoID, message, timestamp );
        }
        return null;
    }

    /// <summary>
    /// Array entries are flattened one level to match the grouped arrays that Share queues; a null
    /// list adds nothing.
    /// </summary>
    protected override void CreateObjectsFromCache( JSONObject jsonCache ) {
        if ( jsonCache.list != null ) {
            foreach ( JSONObject entry in jsonCache.list ) {
                if ( entry.IsArray ) {
                    foreach ( JSONObject subEntry in entry.list ) {
                        InitModelFromCache( subEntry );
                    }
                }
                else {
                    InitModelFromCache( entry );
                }
            }
        }
    }

    /// <summary>
    /// isPushingData stays true for the whole of SendPushBuffer.
    /// </summary>
    public override IEnumerator PushData() {
        isPushingData = true;
        yield return StartCoroutine( SendPushBuffer() );
        isPushingData = false;
    }

    /// <summary>
    /// Posts each queued entry separately, with the active user's header fields merged into the
    /// body. Failed entries go into a new buffer under failed_www or failed_nonErrorWww.
    /// KeepQueuedEntries receives the old buffer, the sent snapshot and the new buffer, and then
    /// the new buffer replaces the old one and is saved.
    /// </summary>
    private IEnumerator SendPushBuffer() {
        if ( pushBuffer == null || pushBuffer.list == null ) {
            yield break;
        }
        JSONObject newPushBuffer = new JSONObject();
        // Iterates over a copy, because the list can change while the coroutine waits on a
        // request.
        List<JSONObject> sending = new List<JSONObject>( pushBuffer.list );
        foreach ( JSONObject pushEntry in sending ) {
            JSONObject dataBody = new JSONObject();
            dataBody.AddField( "Shares", RemoveInvalidFields( pushEntry ) );
            dataBody.Absorb( CacheManager.Instance.GetActiveUser().GetUserDataHeaderJSON() );
            byte[] bytes = Encoding.UTF8.GetBytes( dataBody.ToString() );
            WWW www = new WWW( "https://share-service.example/v3WS/v3ShareWS.asmx/SendShares", bytes, CacheManager.Instance.headers );
            yield return www;

            if ( !string.IsNullOrEmpty( www.error ) ) {
                Debug.LogError( " PushData() Failed: for share: " + dataBody );
                Debug.LogError( " Error: " + www.error );
                if ( www.bytes != null ) {
                    if ( pushEntry.HasField( "error_message" ) ) {
                        pushEntry.RemoveField( "error_message" );
                    }
                    // The response body, with double quotes removed, replaces any earlier
                    // error_message on the entry, so a retried entry keeps only its latest error.
                    pushEntry.AddField( "error_message", Encoding.UTF8.GetString( www.bytes ).Replace( "\"", string.Empty ) );
                }
                newPushBuffer.AddField( "failed_www", pushEntry );
            }
            else {
                Debug.Log( "PushData() Success! for share: " + dataBody );
                string response = Encoding.UTF8.GetString( www.bytes );
                // A request without a transport error still counts as failed unless the response
                // field d reads Success.
                JSONObject json = new JSONObject( response, -2, false, false );
                JSONObject d = json.GetField( "d" );
                if ( d.ToStringPlain() != "Success" ) {
                    Debug.LogError( "PushData() SendShare failed!" + d.ToStringPlain() );
                    newPushBuffer.AddField( "failed_nonErrorWww", pushEntry );
                }
                else if ( pushEntry.IsArray && pushEntry.list != null ) {
                    foreach ( JSONObject subEntry in RemoveInvalidFields( pushEntry ).list ) {
                        string uniqueShareID = string.Empty;
                        if ( JSONObject.TryGetFieldString( subEntry, "UniqueShareID", out uniqueShareID ) ) {
                            ShareModel model = RecentShares.FirstOrDefault( x => x.uniqueShareID == uniqueShareID );
                            if ( model != null ) {
                                model.sentToServer = true;
                                CacheUpdateOrAdd( model.ToJson(), cache );
                                SaveCache();
                            }
                            else {
                                Debug.LogError( "Share subEntry does not have valid share object! " + subEntry );
                            }
                        }
                        else {
                            Debug.LogError( "Share subEntry does not have valid share object! " + subEntry );
                        }
                    }
                }
            }
        }
        KeepQueuedEntries( pushBuffer, sending, newPushBuffer );
        pushBuffer.Clear();
        pushBuffer = newPushBuffer;
        SavePushBuffer();
    }

    /// <summary>
    /// An entry is accepted only when every share field is present and the timestamp parses. It
    /// must also carry data for its own type: a PDF share needs a URL and a non-negative PDF ID,
    /// and a photo share needs a photo URL and a unique photo ID.
    /// </summary>
    public override bool ValidateJSONEntry( JSONObject entry, JSONObject group ) {
        string uniqueShareID, pdfUrl, photoUrl, uniquePhotoID, timestamp;
        int pdfID;
        DateTime dateTimeSent;
        if ( JSONObject.TryGetFieldString( entry, "UniqueShareID", out uniqueShareID )
            && JSONObject.TryGetFieldString( entry, "PDFUrl", out pdfUrl )
            && JSONObject.TryGetFieldInt( entry, "PDFID", out pdfID )
            && JSONObject.TryGetFieldString( entry, "PhotoUrl", out photoUrl )
            && JSONObject.TryGetFieldString( entry, "UniquePhotoID", out uniquePhotoID )
            && JSONObject.TryGetFieldString( entry, GetTimestampFieldname(), out timestamp )
            && DateTime.TryParse( timestamp, out dateTimeSent ) ) {
            // The model is built here only to read its share type.
            ShareModel share = new ShareModel( entry );
            if ( ( share.GetShareType() == ShareModel.ShareType.PDF && !string.IsNullOrEmpty( pdfUrl ) && pdfID >= 0 )
                || ( share.GetShareType() == ShareModel.ShareType.Photo && !string.IsNullOrEmpty( photoUrl ) && !string.IsNullOrEmpty( uniquePhotoID ) ) ) {
                return true;
            }
        }
        Debug.LogWarning( "Invalid share entry! The following entry is ignored: " + entry.ToString() );
        return false;
    }

    public override void Clean( JSONObject localEntry ) {
    }
}
