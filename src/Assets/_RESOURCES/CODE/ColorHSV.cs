/*
 * Holds a colour as hue in degrees, saturation, value and alpha, converting from a Unity Color
 * with the max/min RGB-to-HSV formulas and back with the six-sector HSV-to-RGB formulas. A hue of
 * -1 marks a black or grey input that has no hue, and ToColor returns grey for any zero saturation
 * before it reads the hue. GetRandomColor builds a muted colour around a given hue.
 */
using UnityEngine;

internal class ColorHSV
{
    private float h;
    private float s;
    private float v;
    private float a;
    public ColorHSV(float h, float s, float v)
    {
        this.h = h;
        this.s = s;
        this.v = v;
        a = 1f;
    }

    public ColorHSV(float h, float s, float v, float a)
    {
        this.h = h;
        this.s = s;
        this.v = v;
        this.a = a;
    }

    /// <summary>
    /// Example: (1, 0.5, 0) gives max 1, min 0, delta 1, so v = 1, s = 1, and red being the max
    /// gives h = 0.5 * 60 = 30 degrees.
    /// </summary>
    public ColorHSV(Color color)
    {
        float min = Mathf.Min(Mathf.Min(color.r, color.g), color.b);
        float max = Mathf.Max(Mathf.Max(color.r, color.g), color.b);
        float delta = max - min;
        v = max;
        // Black is handled first so that delta / max never divides by zero.
        if (!Mathf.Approximately(max, 0f))
        {
            s = delta / max;
        }
        else
        {
            s = 0f;
            h = -1f;
            return;
        }
        if (Mathf.Approximately(min, max))
        {
            v = max;
            s = 0f;
            h = -1f;
        }
        else
        {
            // Exact float equality works here because max was taken from these same channels.
            if (color.r == max)
            {
                h = (color.g - color.b) / delta;
            }
            else if (color.g == max)
            {
                h = 2f + (color.b - color.r) / delta;
            }
            else
            {
                h = 4f + (color.r - color.g) / delta;
            }
            h *= 60f;
            if (h < 0f)
            {
                h += 360f;
            }
        }
    }

    public Color ToColor()
    {
        if (s == 0f)
        {
            return new Color(v, v, v, a);
        }
        // Tracing h = 30, s = 1, v = 1: sector 0, fraction 0.5, p = 0, t = 0.5, which gives (1,
        // 0.5, 0) back.
        float hueSector = h / 60f;
        int sectorIndex = (int)Mathf.Floor(hueSector);
        float fraction = hueSector - sectorIndex;
        float value = v;
        float p = value * (1f - s);
        float q = value * (1f - (s * fraction));
        float t = value * (1f - (s * (1f - fraction)));
        Color result = new Color(0f, 0f, 0f, a);
        switch (sectorIndex)
        {
            case 0:
                result.r = value;
                result.g = t;
                result.b = p;
                return result;

            case 1:
                result.r = q;
                result.g = value;
                result.b = p;
                return result;

            case 2:
                result.r = p;
                result.g = value;
                result.b = t;
                return result;

            case 3:
                result.r = p;
                result.g = q;
                result.b = value;
                return result;

            case 4:
                result.r = t;
                result.g = p;
                result.b = value;
                return result;
        }
        // Sector 5 and any index outside 0 to 4 land here.
        result.r = value;
        result.g = p;
        result.b = q;
        return result;
    }

    public static Color GetRandomColor(float h, float s, float v)
    {
        // Only the hue comes from the caller; saturation and value are drawn from 0.6 to 0.8.
        s = Random.Range(0.6f, 0.8f);
        v = Random.Range(0.6f, 0.8f);
        ColorHSV colorhsv = new ColorHSV(h, s, v);
        return colorhsv.ToColor();
    }
}
