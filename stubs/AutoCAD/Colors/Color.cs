// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Colors), written for this project.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Colors
{
    /// <summary>
    /// A colour of an entity or layer: ByLayer (index 256), ByBlock (index 0), a colour index 1..255,
    /// a true colour (red, green, blue), or None (index 257).
    /// </summary>
    public sealed class Color
    {
        private ColorMethod colorMethod;
        private short colorIndex;
        private byte red;
        private byte green;
        private byte blue;

        /// <summary>A colour not yet given (method None).</summary>
        public Color()
        {
            colorMethod = ColorMethod.None;
            colorIndex = 257;
            red = green = blue = 0;
        }

        /// <summary>
        /// Colour from an index: 0 is ByBlock, 256 ByLayer, 1..255 a colour index (ACI); the index decides.
        /// </summary>
        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            var c = new Color();
            if (colorMethod == ColorMethod.None)
            {
                c.colorMethod = ColorMethod.None;
                colorIndex = 257;
            }
            else if (colorIndex == 0)
                c.colorMethod = ColorMethod.ByBlock;
            else if (colorIndex == 256 || colorIndex < 0 || colorIndex > 256)
            {
                c.colorMethod = ColorMethod.ByLayer;
                colorIndex = 256;
            }
            else
                c.colorMethod = ColorMethod.ByAci;
            c.colorIndex = colorIndex;
            if (c.colorMethod == ColorMethod.None) return c;
            System.Drawing.Color rgb = AciPalette.ToRgb(colorIndex);
            c.red = rgb.R; c.green = rgb.G; c.blue = rgb.B;
            return c;
        }

        public static Color FromRgb(byte red, byte green, byte blue)
        {
            var c = new Color();
            c.colorMethod = ColorMethod.ByColor;
            c.red = red; c.green = green; c.blue = blue;
            c.colorIndex = AciPalette.Nearest(red, green, blue);
            return c;
        }

        /// <summary>
        /// This stub exposes only the colour method, the index and the three channels, while the
        /// library's Color also has members such as IsByLayer, IsByBlock and IsByAci, which code
        /// built against this stub cannot call.
        /// </summary>
        public ColorMethod ColorMethod { get { return colorMethod; } }

        /// <summary>The colour index; for a true colour, the nearest index.</summary>
        public short ColorIndex { get { return colorIndex; } }

        public byte Red { get { return red; } }
        public byte Green { get { return green; } }
        public byte Blue { get { return blue; } }

        public override bool Equals(object obj)
        {
            var c = obj as Color;
            if (c == null || c.colorMethod != colorMethod) return false;
            if (colorMethod == ColorMethod.ByColor) return c.red == red && c.green == green && c.blue == blue;
            return c.colorIndex == colorIndex;
        }

        public override int GetHashCode()
        {
            return ((int)colorMethod << 24) ^ (colorMethod == ColorMethod.ByColor ? (red << 16 | green << 8 | blue) : colorIndex);
        }

        public override string ToString()
        {
            switch (colorMethod)
            {
                case ColorMethod.ByLayer: return "BYLAYER";
                case ColorMethod.ByBlock: return "BYBLOCK";
                case ColorMethod.ByColor: return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", red, green, blue);
                case ColorMethod.None: return "NONE";
                default: return colorIndex.ToString(CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>RGB of the colour indexes (ACI) and the nearest index of an RGB colour.</summary>
    internal static class AciPalette
    {
        private static readonly System.Drawing.Color[] palette = Build();

        private static System.Drawing.Color[] Build()
        {
            var p = new System.Drawing.Color[257];
            int[,] first =
            {
                { 0, 0, 0 }, { 255, 0, 0 }, { 255, 255, 0 }, { 0, 255, 0 }, { 0, 255, 255 },
                { 0, 0, 255 }, { 255, 0, 255 }, { 255, 255, 255 }, { 128, 128, 128 }, { 192, 192, 192 },
            };
            for (int i = 0; i < 10; i++) p[i] = System.Drawing.Color.FromArgb(first[i, 0], first[i, 1], first[i, 2]);
            // 10..249: 24 hues 15 degrees apart, ten shades each (five brightness steps, full and half saturation).
            double[] brightness = { 1.0, 0.8, 0.6, 0.5, 0.3 };
            for (int i = 10; i < 250; i++)
            {
                double hue = (i / 10 - 1) * 15.0;
                int shade = i % 10;
                double max = 255 * brightness[shade / 2];
                double min = shade % 2 == 1 ? max / 2 : 0;
                double sector = hue / 60.0;
                int s = (int)Math.Floor(sector);
                double f = sector - s;
                double up = min + (max - min) * f, down = max - (max - min) * f;
                double r, g, b;
                switch (s)
                {
                    case 0: r = max; g = up; b = min; break;
                    case 1: r = down; g = max; b = min; break;
                    case 2: r = min; g = max; b = up; break;
                    case 3: r = min; g = down; b = max; break;
                    case 4: r = up; g = min; b = max; break;
                    default: r = max; g = min; b = down; break;
                }
                p[i] = System.Drawing.Color.FromArgb((int)Math.Round(r), (int)Math.Round(g), (int)Math.Round(b));
            }
            for (int i = 250; i < 256; i++)
            {
                int v = 51 + (i - 250) * 204 / 5;
                p[i] = System.Drawing.Color.FromArgb(v, v, v);
            }
            p[256] = System.Drawing.Color.FromArgb(255, 255, 255);
            return p;
        }

        public static System.Drawing.Color ToRgb(short index)
        {
            return index >= 0 && index <= 256 ? palette[index] : palette[7];
        }

        public static short Nearest(byte r, byte g, byte b)
        {
            short best = 1;
            int bestDist = int.MaxValue;
            for (short i = 1; i < 256; i++)
            {
                var c = palette[i];
                int d = (c.R - r) * (c.R - r) + (c.G - g) * (c.G - g) + (c.B - b) * (c.B - b);
                if (d < bestDist) { bestDist = d; best = i; }
            }
            return best;
        }
    }
}
