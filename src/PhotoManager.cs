/*
 * Keeps a local photo gallery in step with a remote service by holding PhotoModel objects in
 * memory, storing each image and a PNG thumbnail under the base path, and mirroring entries in a
 * JSON cache. Remote entries arrive through PullData, which downloads both files for each pulled
 * entry before adding the model and its cache entry. Local changes are queued rather than sent at
 * once: new photos go to the inherited pushBuffer, deletions to deleteBuffer and property edits to
 * updateBuffer. The delete and update queues are saved to their own files and reloaded by
 * LoadLocalCache. PushData later drains the three queues in that order, and each send keeps failed
 * entries queued so a later push retries them.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class PhotoManager : AModelManager
{
    /// <summary>
    /// Appended once to a uniquePhotoID to form the image filename and again to form the thumbnail
    /// name, so ID "abc" gives "abc.png" and "abc.png.png".
    /// </summary>
    public const string kThumbnailExtension = ".png";
    /// <summary>
    /// Queued remote deletions, each an object holding ID and UniquePhotoID; written to the file
    /// named by GetDeleteBufferFilename and reloaded by LoadLocalCache.
    /// </summary>
    public JSONObject deleteBuffer;
    /// <summary>
    /// Queued property edits for photos already on the server; RegisterUpdatePhoto removes an
    /// earlier entry for the same UniquePhotoID before adding a new one.
    /// </summary>
    public JSONObject updateBuffer;
    /// <summary>
    /// Both flags are passed by ref to LoadCache for the matching buffer and set back to false by
    /// ResetCaches.
    /// </summary>
    public bool deleteBufferLoaded;
    public bool updateBufferLoaded;
    /// <summary>
    /// In-memory models, exposed to callers only through the read-only Photos view; lookups by
    /// uniquePhotoID take the first match.
    /// </summary>
    private List<PhotoModel> photos;

    public PhotoManager()
    {
        // The delete and update buffer filenames are built from this, giving "deletePhotos.cache"
        // and "updatePhotos.cache".
        cacheFilename = "Photos.cache";
        photos = new List<PhotoModel>();
        deleteBuffer = new JSONObject();
        updateBuffer = new JSONObject();
    }

    /// <summary>
    /// These overrides give the base class the key field, display name, model field, timestamp
    /// field and backend method for photos; ValidateJSONEntry reads the timestamp name from here.
    /// </summary>
    public override string GetKey()
    {
        return "ID";
    }
    public override string GetManagerName()
    {
        return "Photo Manager";
    }
    public override string GetModelField()
    {
        return "Photos";
    }
    public override string GetTimestampFieldname()
    {
        return "DateTimeCreated";
    }
    public override string GetBackendMethodName()
    {
        return "GetGallery";
    }

    #region model-specific
    /// <summary>
    /// AsReadOnly wraps the list instead of copying it, so later adds and removes show through a
    /// collection that was already returned.
    /// </summary>
    public ReadOnlyCollection<PhotoModel> Photos
    {
        get
        {
            return photos.AsReadOnly();
        }
    }
    /// <summary>
    /// Only empties the in-memory list; files on disk, the cache and the queues are left as they
    /// are.
    /// </summary>
    public override void ClearModels()
    {
        photos.Clear();
    }
    /// <summary>
    /// Scans the JSON array linearly and returns the first element whose UniquePhotoID, read with
    /// ToStringPlain, equals the given ID. A null object or one without a list yields false and a
    /// null entry. SendDeleteBuffer uses it on the push buffer.
    /// </summary>
    public bool TryGetCacheEntry(JSONObject cacheObject, string uniquePhotoID, out JSONObject returnEntry)
    {
        if (cacheObject != null && cacheObject.list != null)
        {
            foreach (JSONObject posibleEntry in cacheObject.list)
            {
                JSONObject entryUniqueID;
                if (JSONObject.TryGetField(posibleEntry, "UniquePhotoID", out entryUniqueID) && entryUniqueID.ToStringPlain() == uniquePhotoID)
                {
                    returnEntry = posibleEntry;
                    return true;
                }
            }
        }
        returnEntry = null;
        return false;
    }
    #endregion

    public override void LoadLocalCache()
    {
        // Base state loads first, then the two photo-only queues, each from its own file.
        base.LoadLocalCache();

        LoadCache(ref deleteBuffer, GetDeleteBufferFilename(), ref deleteBufferLoaded);
        LoadCache(ref updateBuffer, GetUpdateBufferFilename(), ref updateBufferLoaded);
    }
    public override IEnumerator PullData()
    {
        // An empty pull buffer returns at once, without clearing it.
        if (pullBuffer.Count <= 0)
        {
            yield break;
        }
        foreach (JSONObject pullEntry in pullBuffer.list)
        {
            // Entries with no ScreenshotUrl text are logged and skipped, but they are still
            // dropped when the buffer is cleared at the end.
            if (!string.IsNullOrEmpty(pullEntry.GetField("ScreenshotUrl").str))
            {
                // Both paths come from UniquePhotoID; either one is null when that ID is missing
                // or fails IsPlainFileName, and the entry is then skipped.
                string path = GetPhotoImagePath(pullEntry);
                string thumbPath = GetPhotoImageThumbnailPath(pullEntry);
                string url = pullEntry.GetField("ScreenshotUrl").str;
                if (String.IsNullOrEmpty(url) || String.IsNullOrEmpty(path) || String.IsNullOrEmpty(thumbPath))
                {
                    Debug.LogError("Download failed, invalid photo url!");
                    continue;
                }

                // Waits for the download to finish; success is then judged only by whether both
                // files now exist on disk.
                yield return StartCoroutine(CacheManager.Instance.LoadImageToFile(url, path, thumbPath));

                if (!File.Exists(path) || !File.Exists(thumbPath))
                {
                    Debug.LogError("Download Failed, object not created for: " + url + " at path: " + path);
                }
                else
                {
                    // Model, cache entry and cache file are updated per entry, so a failure later
                    // in the loop leaves the earlier downloads recorded.
                    ModelUpdateOrAdd(pullEntry);
                    CacheUpdateOrAdd(pullEntry, cache);
                    SaveCache();
                }
            }
            else
            {
                Debug.LogWarning("Invalid Entry, ignoring: " + pullEntry.ToString());
            }
        }
        // Every entry is removed, including the ones whose download failed, so those are not
        // retried from this buffer.
        pullBuffer.Clear();
    }
    /// <summary>
    /// Replaces a model rather than editing it: the first photo with the same uniquePhotoID is
    /// removed, and a fresh PhotoModel built from the entry is added at the end of the list. With
    /// no match it simply adds.
    /// </summary>
    public override void ModelUpdateOrAdd(JSONObject entry)
    {
        //push to preexisting photo
        JSONObject jsUniquePhotoID = entry.GetField("UniquePhotoID");
        string uniquePhotoID = jsUniquePhotoID.ToStringPlain();
        PhotoModel existingPhoto = null;
        foreach (PhotoModel photo in photos)
        {
            if (photo.uniquePhotoID == uniquePhotoID)
            {
                existingPhoto = photo;
                break;
            }
        }

        if (existingPhoto != null)
        {
            photos.Remove(existingPhoto);
        }

        InitModelFromCache(entry);
    }
    /// <summary>
    /// Missing files are only logged; the model is added to the list either way. Models flagged
    /// fromDefaultCache skip both file checks.
    /// </summary>
    public override void InitModelFromCache(JSONObject cachedModel)
    {
        //create a new photo
        PhotoModel newPhoto = new PhotoModel(cachedModel);
        // The image check uses only the file-name part of filename under the base path, while the
        // thumbnail check uses the full thumbnail path.
        if(!newPhoto.fromDefaultCache && !File.Exists(GetBasePath() + Path.GetFileName(newPhoto.filename))){
            Debug.LogError("cached model image file dne: "+GetBasePath() + Path.GetFileName(newPhoto.screenshotUrl));
        }
        if (!newPhoto.fromDefaultCache && !File.Exists(GetPhotoImageThumbnailPath(newPhoto)))
        {
            Debug.LogError("cached model thumbnail file dne: " + GetBasePath() + Path.GetFileName(newPhoto.screenshotUrl));
        }
        photos.Add(newPhoto);
    }
    /// <summary>
    /// Accepts an entry only when ID reads as an int, UniquePhotoID, the timestamp field and
    /// ScreenshotUrl read as strings, Favorite reads as a bool, and the timestamp parses as a
    /// DateTime. The checks short-circuit in that order.
    /// </summary>
    public override bool ValidateJSONEntry(JSONObject entry, JSONObject group)
    {
        int tempInt;
        string tempString;
        bool tempBool;
        string timestampString;
        string screenshotString;
        DateTime tempDate;
        if (JSONObject.TryGetFieldInt(entry, "ID", out tempInt) &&
            JSONObject.TryGetFieldString(entry, "UniquePhotoID", out tempString) &&
            JSONObject.TryGetFieldBool(entry, "Favorite", out tempBool) &&
            JSONObject.TryGetFieldString(entry, GetTimestampFieldname(), out timestampString) &&
            JSONObject.TryGetFieldString(entry, "ScreenshotUrl", out screenshotString) &&
            DateTime.TryParse(timestampString, out tempDate))
        {
            return true;
        }
        Debug.LogError("Invalid photo entry! The following entry is ignored: " + entry.ToString());
        return false;
    }

    #region get unique path names
    //given a PhotoModel, return the full filepath for the given photo
    public string GetPhotoImagePath(PhotoModel pm)
    {
        // The PhotoModel overloads append the model's stored filename to the base path and return
        // null when the model is null or the filename is empty.
        if (pm != null && !string.IsNullOrEmpty(pm.filename))
        {
            return GetBasePath() + pm.filename;
        }
        return null;
    }
    //given a jsonObject, return the full filepath for the given photo
    public string GetPhotoImagePath(JSONObject jo)
    {
        // Only the presence of ScreenshotUrl is checked here; the filename itself comes from
        // UniquePhotoID, and null is returned when that ID is unusable.
        if (jo != null && jo.GetField("ScreenshotUrl") != null)
        {
            string localFilename = GetPhotoImageLocalFilename(jo);
            if (localFilename == null)
            {
                return null;
            }
            return GetBasePath() + localFilename;
        }
        return null;
    }
    //given a uniquePhotoID, return the full filepath for the given photo
    public string GetPhotoImagePath(string uniquePhotoID)
    {
        // Builds the path straight from the given ID: "abc" gives the base path plus "abc.png".
        return GetBasePath() + GetPhotoImageLocalFilename(uniquePhotoID);
    }
    //given a PhotoModel, return the full filepath for the given thumbnail
    public string GetPhotoImageThumbnailPath(PhotoModel pm)
    {
        if (pm != null && !string.IsNullOrEmpty(pm.filename))
        {
            // The thumbnail is the image filename with a second extension, so "abc.png" becomes
            // "abc.png.png".
            return GetBasePath() + pm.filename + kThumbnailExtension;
        }
        return null;
    }
    //given a jsonObject, return the full filepath for the given thumbnail
    public string GetPhotoImageThumbnailPath(JSONObject jo)
    {
        // Requires non-empty UniquePhotoID text. GetPhotoImageLocalFilename repeats that check and
        // can still return null when IsPlainFileName rejects the ID.
        if (jo != null && jo.GetField("UniquePhotoID") != null &&
            !String.IsNullOrEmpty(jo.GetField("UniquePhotoID").ToStringPlain()))
        {
            string localFilename = GetPhotoImageLocalFilename(jo);
            if (localFilename == null)
            {
                return null;
            }
            return GetBasePath() + localFilename + kThumbnailExtension;
        }
        return null;
    }
    //given a uniquePhotoID, return the full filepath for the given thumbnail
    public string GetPhotoImageThumbnailPath(string uniquePhotoID)
    {
        // Built on top of the image path, so "abc" yields the base path plus "abc.png.png".
        return GetPhotoImagePath(uniquePhotoID) + kThumbnailExtension;
    }
    //given jsonObject, return unique photo model path (WITHOUT base path)
    public string GetPhotoImageLocalFilename(JSONObject jo)
    {
        if (jo != null && jo.GetField("UniquePhotoID") != null &&
            !String.IsNullOrEmpty(jo.GetField("UniquePhotoID").ToStringPlain()))
        {
            string uniquePhotoID = jo.GetField("UniquePhotoID").ToStringPlain();
            // Rejecting IDs that are not a bare file name keeps an entry's ID, such as "../x",
            // from placing the file outside the base path.
            if (!IsPlainFileName(uniquePhotoID))
            {
                Debug.LogError("Invalid uniquePhotoID for local file: " + uniquePhotoID);
                return null;
            }
            return uniquePhotoID + kThumbnailExtension;
        }
        return null;
    }
    private static bool IsPlainFileName(string name)
    {
        // True only for a non-empty name other than "." or "..", containing no character the
        // platform forbids in file names and no forward or back slash.
        return !string.IsNullOrEmpty(name) && name != "." && name != ".." &&
            name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 &&
            name.IndexOf('/') < 0 && name.IndexOf('\\') < 0;
    }
    //given a uniquePhotoID, return unique photo model path (WITHOUT base path)
    public string GetPhotoImageLocalFilename(string uniquePhotoID)
    {
        // No checks are made here; a null ID gives just ".png", because concatenation treats null
        // as empty.
        return uniquePhotoID + kThumbnailExtension;
    }
    #endregion

    #region loading/unloading photos
    //return the full texture for a given photo
    public Texture2D GetPhoto(string uniquePhotoID)
    {
        // Loads the full-size PNG on the first request and keeps the texture on the model, so
        // later calls return that same object without reading the disk.
        PhotoModel photo = Photos.FirstOrDefault(x => x.uniquePhotoID == uniquePhotoID);
        if (photo == null)
        {
            Debug.LogError("unique photo ID " + uniquePhotoID + " not found!");
            return null;
        }
        if (photo.loadedPhoto == null)
        {
            photo.loadedPhoto = CacheManager.Instance.LoadPNG(GetPhotoImagePath(photo));
        }
        return photo.loadedPhoto;
    }
    //return the thumbnail texture for a given photo
    public Texture2D GetPhotoThumbnail(string uniquePhotoID)
    {
        PhotoModel photo = Photos.FirstOrDefault(x => x.uniquePhotoID == uniquePhotoID);
        if (photo == null)
        {
            Debug.LogError("unique photo ID " + uniquePhotoID + " not found!");
            return null;
        }
        // Same lazy load as GetPhoto, but from the thumbnail path and into loadedPhotoThumbnail.
        if (photo.loadedPhotoThumbnail == null)
        {
            photo.loadedPhotoThumbnail = CacheManager.Instance.LoadPNG(GetPhotoImageThumbnailPath(photo));
        }
        return photo.loadedPhotoThumbnail;
    }
    public void UnloadPhoto(string uniquePhotoID)
    {
        PhotoModel photo = Photos.FirstOrDefault(x => x.uniquePhotoID == uniquePhotoID);
        if (photo == null)
        {
            Debug.LogError("unique photo ID " + uniquePhotoID + " not found!");
            return;
        }
        // Passes the model's loaded texture to AssetManager; the texture is null if GetPhoto was
        // never called for this ID.
        AssetManager.UnloadTexture(photo.loadedPhoto);
    }
    public void UnloadPhotoThumbnail(string uniquePhotoID)
    {
        PhotoModel photo = Photos.FirstOrDefault(x => x.uniquePhotoID == uniquePhotoID);
        if (photo == null)
        {
            Debug.LogError("unique photo ID " + uniquePhotoID + " not found!");
            return;
        }
        AssetManager.UnloadTexture(photo.loadedPhotoThumbnail);
    }
    /// <summary>
    /// Releases both textures of every model, whether or not each one was loaded.
    /// </summary>
    public void UnloadAssets()
    {
        foreach (PhotoModel pm in Photos)
        {
            AssetManager.UnloadTexture(pm.loadedPhoto);
            AssetManager.UnloadTexture(pm.loadedPhotoThumbnail);
        }
    }
    #endregion

    //Toggles a photo's favorite status & updates photo
    public void SetPhotoFavorite(PhotoModel photo, bool favorite)
    {
        // The field is set before RegisterUpdatePhoto runs, so it stays changed even when that
        // call rejects a model that is not in the list.
        photo.favorite = favorite;
        RegisterUpdatePhoto(photo);
    }
    //Saves a new photo to the manager from a texture
    public string SavePhoto(Texture2D photo, string brandName = "", string dispenserName = "", string fasciaColor = "",
                            string cabColor = "", string pattern = "", string formula = "")
    {
        //generate unique filename
        string uniquePhotoID = AssetManager.GenerateUniqueID();

        //save image first
        CacheManager.Instance.SavePNG(photo, GetPhotoImagePath(uniquePhotoID));

        //save associated thumbnail
        Texture2D photoCopy = CacheManager.Instance.CopyTexture(photo);
        // The thumbnail is made from the result of CopyTexture rather than from the passed
        // texture, then saved under the double-extension name.
        CacheManager.Instance.SavePNG(
            ThumbnailCreator.CreateThumbnail(photoCopy, CacheManager.kThumbnailSizeReduction),
            GetPhotoImageThumbnailPath(uniquePhotoID));

        //error checking
        if (!File.Exists(GetPhotoImagePath(uniquePhotoID)))
        {

            // When either file is missing, the method returns null and nothing is queued or
            // listed, but any file that was already written stays on disk.
            Debug.LogError("new photo image file dne: " + GetPhotoImagePath(uniquePhotoID));
            return null;
        }
        if (!File.Exists(GetPhotoImageThumbnailPath(uniquePhotoID)))
        {
            Debug.LogError("new photo thumbnail file dne: " + GetPhotoImageThumbnailPath(uniquePhotoID));
            return null;
        }

        //create jsonobject and save to buffer
        PhotoModel newPhoto = new PhotoModel(uniquePhotoID, brandName, dispenserName, DateTime.Now,
                fasciaColor, cabColor, pattern, formula, false);
        // New photos are added under the key "new"; SendPushBuffer later uploads them and sets
        // sentToServer when the upload succeeds.
        pushBuffer.AddField("new", newPhoto.ToJson());
        SavePushBuffer();

        // The model is listed only after the push buffer is saved, and no cache entry is written
        // until the upload succeeds.
        photos.Add(newPhoto);
        return uniquePhotoID;
    }
    //deletes a photo with the given uniquePhotoID from the manager, and schedules remote deletion.
    public void DeletePhoto(string uniquePhotoID)
    {
        // Local removal happens right away and the server is told later by SendDeleteBuffer. An
        // unknown ID is logged and nothing is queued.
        PhotoModel photoToDelete = Photos.FirstOrDefault(x => x.uniquePhotoID == uniquePhotoID);
        if (photoToDelete == null)
        {
            Debug.LogError("Could not find photo to delete, uniquePhotoID: " + uniquePhotoID + ". Photo Not deleted!");
            return;
        }
        DeletePhotoLocalReferences(photoToDelete);

        JSONObject deleteEntry = new JSONObject();
        // Both identifiers are stored in the entry because the model is already gone from the list
        // by the time this entry is sent.
        deleteEntry.AddField("ID", photoToDelete.photoID);
        deleteEntry.AddField("UniquePhotoID", photoToDelete.uniquePhotoID);
        deleteBuffer.AddField("new", deleteEntry);
        SaveDeleteBuffer();
        Debug.Log("Photo Deleted & scheduled for remote deletion! " + uniquePhotoID);
    }
    /// <summary>
    /// Each step runs even when an earlier one finds nothing, so a partly removed photo is still
    /// cleared from the cache and the list. Called by DeletePhoto and again after a confirmed
    /// remote delete.
    /// </summary>
    private void DeletePhotoLocalReferences(PhotoModel photoToDelete)
    {
        if (File.Exists(GetPhotoImagePath(photoToDelete)))
        {
            File.Delete(GetPhotoImagePath(photoToDelete));
        }
        else
        {
            Debug.LogWarning("Photo to delete missing associated file. " +
                "Attempting to remove remaining references. Filename: " + GetPhotoImagePath(photoToDelete));
        }
        if (File.Exists(GetPhotoImageThumbnailPath(photoToDelete)))
        {
            File.Delete(GetPhotoImageThumbnailPath(photoToDelete));
        }
        else
        {
            Debug.LogWarning("Photo to delete missing associated thumbnail file. " +
                "Attempting to remove remaining references. Filename: " + GetPhotoImageThumbnailPath(photoToDelete));
        }
        if (!cache.TryRemoveElementContaining("UniquePhotoID", photoToDelete.uniquePhotoID))
        {
            Debug.LogError("Could not find photo to delete in cache entries! Attempting to remove remaining references. uniquePhotoID: "
            + photoToDelete.uniquePhotoID);
        }
        // The cache file is saved even when no entry was removed from it.
        SaveCache();
        photos.Remove(photoToDelete);
    }
    //updates the given photo model remote photo for given uniquePhotoID
    //it also saves changes to disk (NOT the actual photo, just photo properties)
    public void RegisterUpdatePhoto(PhotoModel model)
    {
        // Membership is checked with List.Contains; an unknown model is logged and nothing is
        // queued.
        if (!Photos.Contains(model))
        {
            Debug.LogError("Trying to update a photo which doesn't exist!" + model.ToJson().ToString());
            return;
        }
        // Drops any earlier queued edit for the same photo, so only the newest properties are
        // sent.
        if (updateBuffer.TryRemoveElementContaining("UniquePhotoID", model.uniquePhotoID))
        {
            Debug.Log("Replacing existing update entry with: " + model.ToJson().ToString());
        }

        JSONObject updateJson = model.ToJson();
        // LastChanged is added only to the queued copy, not to the model.
        updateJson.AddField("LastChanged", DateTime.Now.ToString(CacheManager.dateTimeFormat));

        // For unsent photos, the edit replaces the push buffer entry, under the key "update" plus
        // the ID, but only if an entry for that ID was found and removed; otherwise the edit is
        // not queued anywhere.
        if (!model.sentToServer)
        {
            Debug.LogWarning("Trying to update a photo which hasn't been sent to server yet! " + model.ToJson().ToString());
            //photo not yet pushed to server - update photo in push buffer instead of update buffer
            if (pushBuffer.TryRemoveElementContaining("UniquePhotoID", model.uniquePhotoID))
            {
                pushBuffer.AddField("update" + model.uniquePhotoID, updateJson);
                SavePushBuffer();
            }
        }
        else
        {
            //photo already exists on server, update
            updateBuffer.Add(updateJson);
            CacheUpdateOrAdd(updateJson, cache);
            SaveCache();
        }
        // Runs on both branches, so a removal from the update buffer above is saved even when the
        // edit went to the push buffer.
        SaveUpdateBuffer();
    }

    #region Push Data
    //sends all new and changed photos to remote server
    public override IEnumerator PushData()
    {
        // isPushingData is set for the whole run. The order matters: deletes check the push buffer
        // left by the upload pass, and updates skip any photo still waiting in it.
        isPushingData = true;
        yield return StartCoroutine(SendPushBuffer());
        yield return StartCoroutine(SendDeleteBuffer());
        yield return StartCoroutine(SendUpdateBuffer());
        isPushingData = false;
    }
    IEnumerator SendPushBuffer()
    {
        if (pushBuffer == null || pushBuffer.list == null)
        {
            yield break;
        }
        JSONObject newPushBuffer = new JSONObject();
        // Iterates over a snapshot of the list, so entries added while a request is in flight are
        // not sent in this pass.
        List<JSONObject> sending = new List<JSONObject>(pushBuffer.list);

        foreach (JSONObject pushEntry in sending)
        {
            //get photo to send
            JSONObject dataBody = new JSONObject();
            // The body holds the entry under Image, with fields stripped by RemoveInvalidFields,
            // and the active user's header fields merged in.
            dataBody.AddField("Image", RemoveInvalidFields(pushEntry));
            JSONObject userDataHeader = CacheManager.Instance.GetActiveUser().GetUserDataHeaderJSON();
            dataBody.Absorb(userDataHeader);

            string uniquePhotoID = string.Empty;
            // Entries without a readable UniquePhotoID are added to the new buffer under a failed
            // key, so they remain queued.
            if(!JSONObject.TryGetFieldString(pushEntry, "UniquePhotoID", out uniquePhotoID)){
                Debug.LogError("Photo pushBuffer entry has invalid uniquePhotoID!");
                newPushBuffer.AddField("failed_UPID_Invalid", pushEntry);
                continue;
            }

            JSONObject imageData = new JSONObject();
            // The texture comes from AssetManager.Instance.GetPhoto and is sent as base64 PNG
            // under Data.GalleryImage; a null texture keeps the entry as failed.
            Texture2D photoToSend = AssetManager.Instance.GetPhoto(uniquePhotoID);
            if (photoToSend == null)
            {
                Debug.LogError("Invalid photo file, aborting push to server. UniquePhotoID: " + uniquePhotoID);
                newPushBuffer.AddField("failed_noFile", pushEntry);
                continue;
            }
            imageData.AddField("GalleryImage", Convert.ToBase64String(photoToSend.EncodeToPNG()));

            //post data to server
            JSONObject fullPostData = dataBody.Copy();
            fullPostData.AddField("Data", imageData);
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(fullPostData.ToString());

            WWW www = new WWW("https://gallery.example/v3WS/v3ServiceWS.asmx/SendImageForGallery", postData, CacheManager.Instance.headers);
            yield return www;
            // On an HTTP error, the response text with double quotes removed replaces any earlier
            // error_message on the entry, and the entry is kept for a later push.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError(" PushData() Failed: for photo: " + dataBody);
                Debug.LogError(" Error: " + www.error);
                if (www.bytes != null)
                {
                    if (pushEntry.HasField("error_message"))
                    {
                        pushEntry.RemoveField("error_message");
                    }
                    pushEntry.AddField("error_message", System.Text.Encoding.UTF8.GetString(www.bytes).Replace("\"", string.Empty));
                }
                newPushBuffer.AddField("failed_www", pushEntry);
            }
            else
            {
                Debug.Log("PushData() Success! for photo: " + dataBody);
                string response = System.Text.Encoding.UTF8.GetString(www.bytes);
                JSONObject json = new JSONObject(response, -2, false, false);
                JSONObject d = json.GetField("d");

                PhotoModel model = Photos.FirstOrDefault(x => x.uniquePhotoID == uniquePhotoID);
                // The out arguments are the model's own fields, so each lookup that runs
                // overwrites its field even when a later one fails. The photo is marked sent and
                // cached only when all three lookups succeed; otherwise the entry stays queued.
                if (model != null && JSONObject.TryGetFieldInt(d, "ID", out model.photoID)
                    && JSONObject.TryGetFieldString(d, "ScreenshotUrl", out model.screenshotUrl)
                    && JSONObject.TryGetFieldString(d, "UniqueID", out model.uniqueID))
                {
                    model.sentToServer = true;
                    CacheUpdateOrAdd(model.ToJson(), cache);
                    SaveCache();
                }
                else
                {
                    Debug.LogError("Invalid response pushing photo: " + uniquePhotoID + " Photo not saved to cache");
                    newPushBuffer.AddField("failed_nonErrorWww", pushEntry);
                }
            }
        }

        //setup new push buffer, keeping the entries queued while sending
        KeepQueuedEntries(pushBuffer, sending, newPushBuffer);
        // The old buffer object is cleared and replaced by the new one, which holds only failed
        // and kept entries, and the result is saved to disk.
        pushBuffer.Clear();
        pushBuffer = newPushBuffer;
        SavePushBuffer();
        yield break;
    }
    IEnumerator SendDeleteBuffer()
    {
        if (deleteBuffer == null || deleteBuffer.list == null)
        {
            yield break;
        }

        JSONObject newDeleteBuffer = new JSONObject();
        List<JSONObject> sending = new List<JSONObject>(deleteBuffer.list);
        foreach (JSONObject deleteEntry in sending)
        {
            string uniquePhotoID = string.Empty;
            // Entries with no UniquePhotoID are not copied into newDeleteBuffer.
            if (!JSONObject.TryGetFieldString(deleteEntry, "UniquePhotoID", out uniquePhotoID))
            {
                Debug.LogError("Invalid delete entry - no uniquePhotoID. Ignoring.");
                continue;
            }
            string uniqueShareID = string.Empty;
            // A share still queued for this photo postpones the delete: the entry is kept as
            // pendingShare and retried on a later push.
            if (CacheManager.Instance.ShareManager.TryGetPhotoShareID(CacheManager.Instance.ShareManager.pushBuffer,
                                                    uniquePhotoID, out uniqueShareID))
            {
                Debug.LogWarning("Share in pushBuffer trying to share photo queued for delete. Postponing delete until shareID : "
                                 + uniqueShareID + " completed.");
                newDeleteBuffer.AddField("pendingShare", deleteEntry);
                continue;
            }
            JSONObject returnEntry;
            // A photo deleted before its upload finished is removed from the push buffer, so later
            // upload passes skip it; the delete request is still sent.
            if (TryGetCacheEntry(pushBuffer, uniquePhotoID, out returnEntry))
            {
                if (pushBuffer.TryRemoveElementContaining("UniquePhotoID", uniquePhotoID))
                {
                    Debug.LogWarning("Photo being deleted was also being sent to server. Photo removed from pushBuffer.: "
                                 + returnEntry.ToStringPlain());
                }
            }

            //get photo to send
            JSONObject dataBody = new JSONObject();
            // The delete request carries the ID and UniquePhotoID stored by DeletePhoto, passed
            // through RemoveInvalidFields, with the user header merged in.
            dataBody.AddField("Image", RemoveInvalidFields(deleteEntry));
            JSONObject userDataHeader = CacheManager.Instance.GetActiveUser().GetUserDataHeaderJSON();
            dataBody.Absorb(userDataHeader);

            //post data to server
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(dataBody.ToString());
            WWW www = new WWW("https://gallery.example/v3WS/v3ServiceWS.asmx/DeleteImage", postData, CacheManager.Instance.headers);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError(" SendDeleteBuffer() Failed: for photo: " + dataBody);
                Debug.LogError(" Error: " + www.error);
                if (www.bytes != null)
                {
                    if (deleteEntry.HasField("error_message"))
                    {
                        deleteEntry.RemoveField("error_message");
                    }
                    deleteEntry.AddField("error_message", System.Text.Encoding.UTF8.GetString(www.bytes).Replace("\"", string.Empty));
                }
                newDeleteBuffer.AddField("failed_www", deleteEntry);
            }
            else
            {
                //parse response json
                string response = System.Text.Encoding.UTF8.GetString(www.bytes);
                // The parsed "d" value is only logged; success is judged solely by the absence of
                // an HTTP error.
                JSONObject json = new JSONObject(response, -2, false, false);
                JSONObject d = json.GetField("d");
                Debug.Log("SendDeleteBuffer() Success! for photo: " + dataBody);
                Debug.Log("SendDeleteBuffer() RESPONSE: " + d);

                //check if photo delete was triggered before photo could be pushed to server, clean up
                //local photo if so.
                PhotoModel photoToDelete = Photos.FirstOrDefault(x => x.uniquePhotoID == uniquePhotoID);
                // A model with this ID may have been listed again after DeletePhoto, as the log
                // text describes; it is removed locally once the server confirms the delete.
                if (photoToDelete != null)
                {
                    Debug.LogWarning("Photo was received before deleteBuffer could be pushed. Cleaning up deleted photo references, for photo: "
                        + uniquePhotoID);
                    DeletePhotoLocalReferences(photoToDelete);
                }
            }
        }

        //setup new delete buffer, keeping the entries queued while sending
        KeepQueuedEntries(deleteBuffer, sending, newDeleteBuffer);
        deleteBuffer.Clear();
        deleteBuffer = newDeleteBuffer;
        SaveDeleteBuffer();
        yield break;
    }
    IEnumerator SendUpdateBuffer()
    {
        if (updateBuffer == null || updateBuffer.list == null)
        {
            yield break;
        }

        JSONObject newUpdateBuffer = new JSONObject();
        List<JSONObject> sending = new List<JSONObject>(updateBuffer.list);

        foreach (JSONObject updateEntry in sending)
        {
            string uniquePhotoID = string.Empty;
            // Entries without a UniquePhotoID are not carried into newUpdateBuffer.
            if (!JSONObject.TryGetFieldString(updateEntry, "UniquePhotoID", out uniquePhotoID))
            {
                Debug.LogError("Invalid update entry - no uniquePhotoID. Ignoring.");
                continue;
            }
            JSONObject pushBufferEntry;
            // Edits to photos still waiting for upload are skipped and not added to
            // newUpdateBuffer; RegisterUpdatePhoto sends such edits to the push buffer instead.
            if (pushBuffer.TryGetElementContaining("UniquePhotoID", uniquePhotoID, out pushBufferEntry))
            {
                //not yet pushed to server, don't even bother.
                continue;
            }

            //get photo update to send
            JSONObject dataBody = new JSONObject();
            dataBody.AddField("Image", RemoveInvalidFields(updateEntry));
            JSONObject userDataHeader = CacheManager.Instance.GetActiveUser().GetUserDataHeaderJSON();
            dataBody.Absorb(userDataHeader);

            //post data to server
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(dataBody.ToString());
            WWW www = new WWW("https://gallery.example/v3WS/v3ServiceWS.asmx/UpdateImage", postData, CacheManager.Instance.headers);
            yield return www;
            // Failures keep the entry with its latest error_message. Success only logs the
            // response, because the cache was already updated when the edit was registered.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError(" SendUpdateBuffer() Failed: for photo: " + dataBody);
                Debug.LogError(" Error: " + www.error);
                if (www.bytes != null)
                {
                    if (updateEntry.HasField("error_message"))
                    {
                        updateEntry.RemoveField("error_message");
                    }
                    updateEntry.AddField("error_message", System.Text.Encoding.UTF8.GetString(www.bytes).Replace("\"", string.Empty));
                }
                newUpdateBuffer.AddField("failed_www", updateEntry);
            }
            else
            {
                //parse response json
                string response = System.Text.Encoding.UTF8.GetString(www.bytes);
                JSONObject json = new JSONObject(response, -2, false, false);
                JSONObject d = json.GetField("d");
                Debug.Log("SendUpdateBuffer() Success! for photo: " + dataBody);
                Debug.Log("SendUpdateBuffer() RESPONSE: " + d);
            }
        }
        KeepQueuedEntries(updateBuffer, sending, newUpdateBuffer);
        updateBuffer.Clear();
        updateBuffer = newUpdateBuffer;
        SaveUpdateBuffer();
        yield break;
    }
    #endregion

    #region Handle file IO
    public override void ResetCaches()
    {
        // After the base reset, both photo queues are emptied in memory and marked unloaded; their
        // files are not touched here.
        base.ResetCaches();
        deleteBuffer.Clear();
        updateBuffer.Clear();
        deleteBufferLoaded = false;
        updateBufferLoaded = false;
    }
    public string GetDeleteBufferFilename()
    {
        // A null cacheFilename is logged but not fatal: concatenation then returns just "delete".
        if (cacheFilename == null)
        {
            Debug.LogError("cacheFilename unset!");
        }
        return "delete" + cacheFilename;
    }
    public string GetUpdateBufferFilename()
    {
        if (cacheFilename == null)
        {
            Debug.LogError("cacheFilename unset!");
        }
        return "update" + cacheFilename;
    }
    public void SaveDeleteBuffer()
    {
        // Writes the whole queue as JSON text, creating the base directory if needed;
        // File.CreateText replaces any earlier file.
        if (deleteBuffer != null)
        {
            string savedBuffer = deleteBuffer.ToString();
            string fileName = GetBasePath() + GetDeleteBufferFilename();
            if (!Directory.Exists(Path.GetDirectoryName(fileName)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            }
            StreamWriter writer = File.CreateText(fileName);
            writer.WriteLine(savedBuffer);
            writer.Close();
        }
        else
        {
            Debug.LogWarning("DeleteBuffer is null, not saving for: " + GetBasePath() + GetDeleteBufferFilename());
        }
    }
    public void SaveUpdateBuffer()
    {
        // Same steps as SaveDeleteBuffer, but for the update queue and its "update" file.
        if (updateBuffer != null)
        {
            string savedBuffer = updateBuffer.ToString();
            string fileName = GetBasePath() + GetUpdateBufferFilename();
            if (!Directory.Exists(Path.GetDirectoryName(fileName)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            }
            StreamWriter writer = File.CreateText(fileName);
            writer.WriteLine(savedBuffer);
            writer.Close();
        }
        else
        {
            Debug.LogWarning("UpdateBuffer is null, not saving for: " + GetBasePath() + GetUpdateBufferFilename());
        }
    }
    #endregion
    /// <summary>
    /// Performs no cleanup of a local photo entry.
    /// </summary>
    public override void Clean(JSONObject localEntry)
    {
    }
}
