// Stand-in for HSBColor (the Unify-wiki script): a colour as hue, saturation, brightness and alpha, each 0..1, with its
// conversion to and from RGB done for real.
using System;
using UnityEngine;

[Serializable]
public struct HSBColor
{
    public float h, s, b, a;

    public HSBColor(Color c)
    {
        float max = Math.Max(c.r, Math.Max(c.g, c.b)), min = Math.Min(c.r, Math.Min(c.g, c.b)), d = max - min;
        float hue = d <= 0f ? 0f : max == c.r ? (c.g - c.b) / d : max == c.g ? (c.b - c.r) / d + 2f : (c.r - c.g) / d + 4f;
        h = (hue / 6f + 1f) % 1f;
        s = max <= 0f ? 0f : d / max;
        b = max;
        a = c.a;
    }

    public Color ToColor()
    {
        float hue = (h % 1f + 1f) % 1f * 6f, f = hue - (float)Math.Floor(hue);
        float p = b * (1f - s), q = b * (1f - s * f), t = b * (1f - s * (1f - f));
        switch ((int)hue)
        {
            case 0: return new Color(b, t, p, a);
            case 1: return new Color(q, b, p, a);
            case 2: return new Color(p, b, t, a);
            case 3: return new Color(p, q, b, a);
            case 4: return new Color(t, p, b, a);
            default: return new Color(b, p, q, a);
        }
    }
}
