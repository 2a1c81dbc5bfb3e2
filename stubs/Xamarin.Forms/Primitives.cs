// Stand-in for Xamarin.Forms: value types (Color, Thickness, LayoutOptions, GridLength, Rectangle, Point), image sources and attributes; no HSL colors, Size or Uri/stream images.
using System;
using System.Globalization;

namespace Xamarin.Forms
{
    public struct Color
    {
        readonly bool _isDefault;

        public Color(double r, double g, double b, double a)
        {
            R = Clamp(r);
            G = Clamp(g);
            B = Clamp(b);
            A = Clamp(a);
            _isDefault = false;
        }

        public Color(double r, double g, double b) : this(r, g, b, 1) { }

        public double R { get; }
        public double G { get; }
        public double B { get; }
        internal double A { get; }

        public static Color Default => new Color(-1, -1, -1, -1, true);
        public static readonly Color Transparent = FromRgba(255, 255, 255, 0);
        public static readonly Color White = FromRgb(255, 255, 255);
        public static readonly Color Black = FromRgb(0, 0, 0);
        public static readonly Color Red = FromRgb(255, 0, 0);
        public static readonly Color Gray = FromRgb(128, 128, 128);
        public static readonly Color DarkGray = FromRgb(169, 169, 169);

        Color(double r, double g, double b, double a, bool isDefault) { R = r; G = g; B = b; A = a; _isDefault = isDefault; }

        public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);
        internal static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);

        // "#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB"; anything else gives Default.
        public static Color FromHex(string hex)
        {
            hex = hex?.Trim().TrimStart('#') ?? "";
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v)) return Default;
            int N(int shift, int bits) => bits == 4 ? (int)(v >> shift & 0xF) * 17 : (int)(v >> shift & 0xFF);
            switch (hex.Length)
            {
                case 3: return FromRgba(N(8, 4), N(4, 4), N(0, 4), 255);
                case 4: return FromRgba(N(8, 4), N(4, 4), N(0, 4), N(12, 4));
                case 6: return FromRgba(N(16, 8), N(8, 8), N(0, 8), 255);
                case 8: return FromRgba(N(16, 8), N(8, 8), N(0, 8), N(24, 8));
                default: return Default;
            }
        }

        static double Clamp(double v) => Math.Max(0, Math.Min(1, v));

        public override bool Equals(object obj) => obj is Color c && c.R == R && c.G == G && c.B == B && c.A == A && c._isDefault == _isDefault;
        public override int GetHashCode() => HashCode.Combine(R, G, B, A, _isDefault);

        /// <summary>
        /// Xamarin.Forms also appends Hue, Saturation and Luminosity to this text, while the stub
        /// prints only the four channels.
        /// </summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "[Color: A={0}, R={1}, G={2}, B={3}]", A, R, G, B);
    }

    public struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    // Nothing is laid out here, so the options carry no alignment.
    public struct LayoutOptions
    {
        public static readonly LayoutOptions Start, Center, End, Fill, StartAndExpand, CenterAndExpand, FillAndExpand;
    }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }

        public double Value { get; }
        internal GridUnitType GridUnitType { get; }

        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        internal static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
    }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }

        public double X { get; set; }
        internal double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public abstract class ImageSource
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };

        /// <summary>
        /// Every non-null string becomes a file source here, including absolute http addresses,
        /// which Xamarin.Forms turns into a UriImageSource instead.
        /// </summary>
        public static implicit operator ImageSource(string source) => source == null ? null : FromFile(source);
    }

    internal sealed class FileImageSource : ImageSource
    {
        internal string File { get; set; }

        public override string ToString() => File;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}
