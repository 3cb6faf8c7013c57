// Stand-in for the TextureScale texture-resizing script, not the script itself.
using UnityEngine;

public static class TextureScale
{
    /// <summary>Resizes tex in place to newWidth x newHeight, each new pixel taking the colour of the
    /// nearest source pixel.</summary>
    public static void Point(Texture2D tex, int newWidth, int newHeight)
    {
        int oldWidth = tex.width, oldHeight = tex.height;
        Color32[] src = tex.GetPixels32();
        var dst = new Color32[newWidth * newHeight];
        float ratioX = (float)oldWidth / newWidth;
        float ratioY = (float)oldHeight / newHeight;
        for (int y = 0; y < newHeight; y++)
        {
            int sy = Mathf.Min(oldHeight - 1, (int)(y * ratioY));
            for (int x = 0; x < newWidth; x++)
            {
                int sx = Mathf.Min(oldWidth - 1, (int)(x * ratioX));
                dst[y * newWidth + x] = src[sy * oldWidth + sx];
            }
        }
        tex.Resize(newWidth, newHeight);
        tex.SetPixels32(dst);
        tex.Apply();
    }
}
