using System.IO;

/// <summary>
/// A model kept in a file of the cache folder.
/// </summary>
public class CacheableModel
{
    public string filename;

    //the text of the model's file, empty when there is none
    public string UnCache()
    {
        string path = CacheManager.GetBasePath() + filename;
        if (!File.Exists(path))
        {
            return string.Empty;
        }
        return File.ReadAllText(path);
    }
}
