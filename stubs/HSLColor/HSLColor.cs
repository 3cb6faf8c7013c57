// Stand-in for the HSLColor colour-space helper script, not the script itself.
// A colour as hue, saturation and lightness (all 0..1) plus alpha, converted from and to RGBA.
using UnityEngine;

public struct HSLColor
{
    public float h;
    public float s;
    public float l;
    public float a;

    public HSLColor(Color c)
    {
        float max = Mathf.Max(c.r, Mathf.Max(c.g, c.b));
        float min = Mathf.Min(c.r, Mathf.Min(c.g, c.b));
        l = (max + min) / 2f;
        a = c.a;
        if (max == min)
        {
            h = 0f; s = 0f;
            return;
        }
        float d = max - min;
        s = l > 0.5f ? d / (2f - max - min) : d / (max + min);
        float hue;
        if (max == c.r) hue = (c.g - c.b) / d + (c.g < c.b ? 6f : 0f);
        else if (max == c.g) hue = (c.b - c.r) / d + 2f;
        else hue = (c.r - c.g) / d + 4f;
        h = hue / 6f;
    }

    public Color ToRGBA()
    {
        if (s <= 0f) return new Color(l, l, l, a);
        float q = l < 0.5f ? l * (1f + s) : l + s - l * s;
        float p = 2f * l - q;
        return new Color(Channel(p, q, h + 1f / 3f), Channel(p, q, h), Channel(p, q, h - 1f / 3f), a);
    }

    private static float Channel(float p, float q, float t)
    {
        if (t < 0f) t += 1f;
        if (t > 1f) t -= 1f;
        if (t < 1f / 6f) return p + (q - p) * 6f * t;
        if (t < 0.5f) return q;
        if (t < 2f / 3f) return p + (q - p) * (2f / 3f - t) * 6f;
        return p;
    }
}
