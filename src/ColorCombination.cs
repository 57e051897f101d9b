using UnityEngine;
using System;

/// <summary>
/// A cabinet and fascia texture pair, applied together through ModelTextureControllerCu.
/// </summary>
[Serializable]
public class ColorCombination
{
    public Texture2D cabinetTexture;
    public Texture2D fasciaTexture;
}
