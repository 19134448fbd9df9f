/*
 * Converts Unity colors to and from hex text of the form RRGGBBAA, and to Vector4 as extension
 * methods.
 */
using UnityEngine;

namespace Wytchwood
{
    public static class ColorE
    {
        public static string ToHex(this Color color)
        {
            // The cast truncates rather than rounds, so 0.5 becomes 127.5 and then 127, written
            // "7F".
            byte r = (byte)(color.r * 255);
            byte g = (byte)(color.g * 255);
            byte b = (byte)(color.b * 255);
            byte a = (byte)(color.a * 255);

            return r.ToString("X2") + g.ToString("X2") + b.ToString("X2") + a.ToString("X2");
        }


        public static Color ToColorFromHex(this string hex)
        {
            // Alpha starts at 1 and is kept unless exactly eight digits follow, so "FF0000" gives
            // opaque red.
            UnityEngine.Color newColor = new UnityEngine.Color(0f, 0f, 0f, 1f);
            hex = hex.Replace("#", "");
            newColor.r = int.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
            newColor.g = int.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
            newColor.b = int.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
            if (hex.Length == 8)
            {
                 // For example, "#FF000080" gives alpha 128/255, about 0.50.
                 newColor.a = int.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
            }
            return newColor;
        }

        public static UnityEngine.Vector4 ToVector4(this Color color)
        {
            return new Vector4(color.r, color.g, color.b, color.a);
        }
    }
}
