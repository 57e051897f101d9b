/*
 * Serializable record of one list entry: id, cover, title and file location.
 */
using UnityEngine;

[System.Serializable]
public class PDFEntry
{
    public int Id;
    public Sprite cover;
    public string name;
    public string location;
}
