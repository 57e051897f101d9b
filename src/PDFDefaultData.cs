/*
 * Serializable pairing of a bundled PDF's file name with its numeric id.
 */
using System;

[Serializable]
public class PDFDefaultData { 
    public string name; 
    public int pdfId;
}
