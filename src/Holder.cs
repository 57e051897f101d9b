/*
 * Keeps one persistent object for shared app data across scene loads. The first Holder to wake
 * becomes _instance, and any later one destroys its own GameObject. It also stops the screen from
 * sleeping. The static strings are used as PlayerPrefs keys and values; LoginController stores
 * Success under LoginTest and reads and deletes LastLevel.
 */
using UnityEngine;
using System.Collections.Generic;

public class Holder : MonoBehaviour 
{
    private static Holder _instance;

    public static string ImageGallery = "ImageGallery"; 
    public static string SnapTest = "snaptest";
    public static string ScreenCaptureCheck = "screencapturecheck";
    public static string ShareCaptureCheck = "sharecapturecheck";
    public static string Success = "success"; 
    public static string LoginTest = "logintest"; 
    public static string ShareTest = "sharetest"; 
    public static string LastLevel = "lastlevel";
    public static string CancelCheck = "cancelcheck"; 
    public bool fmxCheck;
    public int checkmarkIndex;

    public List<string> ImageList;
    public List<int> PDFList;
    public List<string> EmailList;
    public List<string> fNameList;
    public List<string> lNameList;
    public List<string> pdfUrlList; 
    public int countnum;
    public string shareNotes;
	public SharePhotoData sharePhotoData; 


    void Awake()
    {
        if (!_instance)
        {
            _instance = this;
        }
        else
        {
            // Duplicates from reloaded scenes go away here, so the data held by the first instance
            // survives.
            Destroy(gameObject);
        }
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Empties all six lists and resets countnum and shareNotes. fmxCheck, checkmarkIndex and
    /// sharePhotoData keep their values.
    /// </summary>
    public void Clear()
    {
        this.ImageList.Clear();
        this.PDFList.Clear();
        this.EmailList.Clear();
        this.fNameList.Clear();
        this.lNameList.Clear();
        this.pdfUrlList.Clear();
        this.countnum = 0;
        this.shareNotes = string.Empty;
    }
}
