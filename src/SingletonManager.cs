using UnityEngine;

/// <summary>
/// Data carried from one level to the next through SingletonStore: the last capture and its file.
/// </summary>
public class SingletonManager
{
    public Texture2D screenshotTexture;
    public string filename;
    public string pathToImage;
}
