// Stand-in for the colour wheel library's palette (ColorWheel.Core), with the members 020's
// SceneProxyDevice calls: a palette is a list of colours (channels 0..1) built around a base
// colour by a scheme that spaces the hues evenly round the wheel.
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace ColorWheel.Core
{
    public enum PaletteSchemaType
    {
        Square
    }

    /// <summary>
    /// An RGB colour wheel: hue in degrees, saturation and brightness 0..1.
    /// </summary>
    public class RGBColorWheel
    {
        public void getRgb(double hue, double saturation, double brightness, out double r, out double g, out double b)
        {
            hue = ((hue % 360) + 360) % 360;
            double c = brightness * saturation;
            double x = c * (1 - Math.Abs((hue / 60) % 2 - 1));
            double m = brightness - c;
            double r1 = 0, g1 = 0, b1 = 0;
            if (hue < 60) { r1 = c; g1 = x; }
            else if (hue < 120) { r1 = x; g1 = c; }
            else if (hue < 180) { g1 = c; b1 = x; }
            else if (hue < 240) { g1 = x; b1 = c; }
            else if (hue < 300) { r1 = x; b1 = c; }
            else { r1 = c; b1 = x; }
            r = r1 + m; g = g1 + m; b = b1 + m;
        }

        public double getHue(double r, double g, double b)
        {
            double max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b));
            double d = max - min;
            if (d <= 0) return 0;
            double h;
            if (max == r) h = 60 * (((g - b) / d) % 6);
            else if (max == g) h = 60 * ((b - r) / d + 2);
            else h = 60 * ((r - g) / d + 4);
            return h < 0 ? h + 360 : h;
        }
    }

    public class PaletteColor
    {
        public double R { get; set; }
        public double G { get; set; }
        public double B { get; set; }
        public double A { get; set; }

        /// <summary>
        /// The colour's place in its scheme (0 = the base colour).
        /// </summary>
        public int VectorIndex { get; set; }

        /// <summary>
        /// The brightest channel on a 0..255 scale; setting it scales R, G and B together.
        /// </summary>
        public int Brightness255
        {
            get { return (int)(Math.Max(R, Math.Max(G, B)) * 255); }
            set
            {
                double max = Math.Max(R, Math.Max(G, B));
                double target = Math.Max(0, Math.Min(255, value)) / 255.0;
                if (max <= 0)
                {
                    R = G = B = target;
                }
                else
                {
                    R = R / max * target; G = G / max * target; B = B / max * target;
                }
            }
        }

        public Color toColor()
        {
            return Color.FromArgb(toByte(A), toByte(R), toByte(G), toByte(B));
        }

        private static byte toByte(double v)
        {
            return (byte)Math.Round(Math.Max(0, Math.Min(1, v)) * 255);
        }
    }

    public class Palette
    {
        public ObservableCollection<PaletteColor> Colors { get; private set; }
        public RGBColorWheel Wheel { get; private set; }

        public Palette(RGBColorWheel wheel)
        {
            Wheel = wheel;
            Colors = new ObservableCollection<PaletteColor>();
        }

        /// <summary>
        /// Builds colorCount colours: the first has the base colour's hue with baseSaturation and
        /// baseBrightness, each next one is turned round the wheel by the scheme's step (Square:
        /// 90 degrees) and gets otherSaturation and otherBrightness.
        /// </summary>
        public static Palette Create(RGBColorWheel wheel, Color baseColor, PaletteSchemaType schema, int colorCount,
            double baseSaturation, double baseBrightness, double otherSaturation, double otherBrightness)
        {
            Palette palette = new Palette(wheel);
            double hue = wheel.getHue(baseColor.R / 255.0, baseColor.G / 255.0, baseColor.B / 255.0);
            double step = 90;
            for (int i = 0; i < colorCount; i++)
            {
                double r, g, b;
                wheel.getRgb(hue + i * step, i == 0 ? baseSaturation : otherSaturation, i == 0 ? baseBrightness : otherBrightness, out r, out g, out b);
                palette.Colors.Add(new PaletteColor { R = r, G = g, B = b, A = baseColor.A / 255.0, VectorIndex = i });
            }
            return palette;
        }
    }
}
