using UnityEngine; 

public static class ThumbnailCreator
{
    /// <summary>
    /// Create thumbnail with proportional shrinkage
    /// </summary>
    /// <param name="texIn">Texture2d Input</param>
    /// <param name="sizeReduction">Number: the texture's width and height will be divided by sizeReduction</param>
    /// <returns>A proportional shrunken thumbnail</returns>
    public static Texture2D CreateThumbnail(Texture2D texIn, int sizeReduction)
    {
        // Integer division, resizing texIn in place and returning the same object. 1024x768 with 4
        // gives 256x192. If either side rounds to 0, as with 3/4, the result is 1x1. A
        // sizeReduction of 0 throws.
        if(texIn.width / sizeReduction == 0 || texIn.height / sizeReduction == 0)
        {
            TextureScale.Bilinear(texIn, 1, 1); 
        }
        else
        {
		    TextureScale.Bilinear(texIn, texIn.width / sizeReduction, texIn.height / sizeReduction);
        }
        return texIn;
    }

    /// <summary>
    /// Takes height before width but passes width first to Bilinear.
    /// </summary>
    public static Texture2D CreateThumbnail(Texture2D texIn, int desiredHeight, int desiredWidth)
    {         
        TextureScale.Bilinear(texIn, desiredWidth, desiredHeight);
        return texIn; 
    }
}
