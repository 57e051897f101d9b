using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base of the model managers. Keeps one kind of model with its cache: the local cache (keyed by
/// the key field), the entries to pull from and push to the server, and the server's own copy.
/// CacheManager drives the loading, diffing, pulling and pushing.
/// </summary>
public abstract class AModelManager : MonoBehaviour
{
    public string cacheFilename;
    public JSONObject cache = new JSONObject(JSONObject.Type.OBJECT);
    public JSONObject pullBuffer = new JSONObject();
    public JSONObject pushBuffer = new JSONObject();
    public JSONObject serverCache;
    public bool deferProcessingSpecialCase;
    protected bool isPushingData;
    protected List<string> invalidFields = new List<string>();

    public bool IsPushingData
    {
        get
        {
            return isPushingData;
        }
    }

    public abstract string GetKey();
    public abstract string GetManagerName();
    public abstract string GetModelField();
    public abstract void ClearModels();
    public abstract void ModelUpdateOrAdd(JSONObject entry);
    public abstract void InitModelFromCache(JSONObject cachedModel);
    public abstract void Clean(JSONObject localEntry);

    public virtual string GetTimestampFieldname()
    {
        return "LastModified";
    }
    public virtual string GetBackendMethodName()
    {
        return "GetMainSync";
    }
    public virtual bool ValidateJSONEntry(JSONObject entry, JSONObject group)
    {
        return true;
    }

    //the active user's folder, where every cache file of the manager lives
    public string GetBasePath()
    {
        return CacheManager.GetBaseUserPath();
    }
    //the value of the entry's key field, the key it is stored under in the caches
    public string GetIDValue(JSONObject entry)
    {
        return entry.GetField(GetKey()).ToStringPlain();
    }

    #region server cache
    //the default entries shipped with the app, read as if the server had sent them
    public void LoadDefaultCache()
    {
        string path = Application.streamingAssetsPath + "/DefaultCache/" + cacheFilename;
        if (File.Exists(path))
        {
            InitServerCache(new JSONObject(File.ReadAllText(path)));
        }
    }
    //keeps the valid entries of a server answer keyed by their id, so DiffCaches can look them up
    public void InitServerCache(JSONObject entries)
    {
        if (serverCache == null)
        {
            serverCache = new JSONObject(JSONObject.Type.OBJECT);
        }
        if (entries == null || entries.list == null)
        {
            return;
        }
        foreach (JSONObject entry in entries.list)
        {
            if (ValidateJSONEntry(entry, entries))
            {
                serverCache.SetField(GetIDValue(entry), entry);
            }
        }
    }
    #endregion

    #region pull/push
    public virtual IEnumerator PullData()
    {
        CachePullBufferNoDownload();
        yield break;
    }
    //catalogue data is read-only, there is nothing to send
    public virtual IEnumerator PushData()
    {
        yield break;
    }
    //moves the pulled entries into the models and the cache, without downloading their files
    public void CachePullBufferNoDownload()
    {
        if (pullBuffer.Count <= 0)
        {
            return;
        }
        foreach (JSONObject pullEntry in pullBuffer.list)
        {
            ModelUpdateOrAdd(pullEntry);
            CacheUpdateOrAdd(pullEntry, cache);
        }
        SaveCache();
        pullBuffer.Clear();
    }
    public void CacheUpdateOrAdd(JSONObject entry, JSONObject target)
    {
        target.SetField(GetIDValue(entry), entry);
    }
    //a copy of the entry (or of each entry of an array) without the fields the server refuses
    protected JSONObject RemoveInvalidFields(JSONObject entry)
    {
        JSONObject copy = entry.Copy();
        if (copy.IsArray)
        {
            foreach (JSONObject element in copy.list)
            {
                RemoveFields(element);
            }
        }
        else
        {
            RemoveFields(copy);
        }
        return copy;
    }
    //adds to newBuffer the entries of buffer that were not being sent, those queued meanwhile
    protected void KeepQueuedEntries(JSONObject buffer, List<JSONObject> sending, JSONObject newBuffer)
    {
        for (int i = 0; i < buffer.Count; i++)
        {
            if (!sending.Contains(buffer.list[i]))
            {
                if (buffer.keys == null)
                {
                    newBuffer.Add(buffer.list[i]);
                }
                else
                {
                    newBuffer.AddField(buffer.keys[i], buffer.list[i]);
                }
            }
        }
    }
    private void RemoveFields(JSONObject entry)
    {
        foreach (string field in invalidFields)
        {
            if (entry.HasField(field))
            {
                entry.RemoveField(field);
            }
        }
    }
    #endregion

    #region Handle file IO
    public virtual void LoadLocalCache()
    {
        bool loaded = false;
        LoadCache(ref cache, cacheFilename, ref loaded);
        LoadCache(ref pushBuffer, GetPushBufferFilename(), ref loaded);
        CreateObjectsFromCache(cache);
        CreateObjectsFromCache(pushBuffer);
    }
    protected virtual void CreateObjectsFromCache(JSONObject jsonCache)
    {
        if (jsonCache.list != null)
        {
            foreach (JSONObject entry in jsonCache.list)
            {
                InitModelFromCache(entry);
            }
        }
    }
    protected void LoadCache(ref JSONObject json, string filename, ref bool loaded)
    {
        string path = GetBasePath() + filename;
        if (File.Exists(path))
        {
            json = new JSONObject(File.ReadAllText(path));
            loaded = true;
        }
    }
    public virtual void ResetCaches()
    {
        cache = new JSONObject(JSONObject.Type.OBJECT);
        pullBuffer = new JSONObject();
        pushBuffer = new JSONObject();
        serverCache = null;
    }
    public void SaveCache()
    {
        WriteFile(cacheFilename, cache);
    }
    public void SavePushBuffer()
    {
        WriteFile(GetPushBufferFilename(), pushBuffer);
    }
    private string GetPushBufferFilename()
    {
        return "push" + cacheFilename;
    }
    private void WriteFile(string filename, JSONObject json)
    {
        string path = GetBasePath() + filename;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, json.ToString());
    }
    #endregion
}
