/*
 * Sets the main texture of six serialized materials, with one setter for each and any unassigned
 * slot skipped. SetColorCombination applies a combination's cabinet and fascia textures through
 * the same setters.
 */
using UnityEngine;


public class ModelTextureControllerCu : MonoBehaviour
{
    [SerializeField]
    private Material brand, fascia, symbol, cabinet, soap, pattern;

    public void SetBrand(Texture2D tex)
    {
        if (brand != null)
        {
            brand.mainTexture = tex;
        }
    }

    public void SetFascia(Texture2D tex)
    {
        if (fascia != null)
        {
            fascia.mainTexture = tex;
        }
        
    }

    public void SetSymbol(Texture2D tex)
    {
        if (symbol != null)
        {
            symbol.mainTexture = tex;
        }
        
    }

    public void SetCabinet(Texture2D tex)
    {
        if (cabinet != null)
        {
            cabinet.mainTexture = tex;
        }
       
    }

    public void SetSoap(Texture2D tex)
    {
        if (soap != null)
        {
            soap.mainTexture = tex;
        }

    }

    public void SetPattern(Texture2D tex)
    {
        if (pattern != null)
        {
            pattern.mainTexture = tex;
        }
    }

    public void SetColorCombination(ColorCombination combination)
    {
        // Only the cabinet and fascia textures are applied here; the other slots keep their
        // current textures.
        SetCabinet(combination.cabinetTexture);
        SetFascia(combination.fasciaTexture);
    }


    public void SetDefaults()
    {
        
    }

    
}
