// Stand-in for Xamarin.Forms (Xaml): the XAML type converters; no OnPlatform/OnIdiom forms, no Uri image sources, no font families.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms.Xaml
{
    /// <summary>
    /// Converts attribute text to a target type, all with the invariant culture. Strings pass
    /// through unchanged. Enums (ignoring case), bool, numbers, time spans, dates, URIs, types,
    /// colors, thicknesses, grid lengths and image files each get their own parsing. Anything else
    /// first tries a same-typed static member, then an implicit conversion from string, and lastly
    /// Convert.ChangeType.
    /// </summary>
    internal static class TypeConversion
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        internal static object ConvertTo(string text, Type target)
        {
            if (target == typeof(string) || target == typeof(object) || target == null) return text;
            target = Nullable.GetUnderlyingType(target) ?? target;
            text = text.Trim();
            if (target.IsEnum) return Enum.Parse(target, text, true);
            if (target == typeof(bool)) return bool.Parse(text);
            if (target == typeof(double) && !double.TryParse(text, NumberStyles.Float, Inv, out _)) return NamedSize(text);
            if (target.IsPrimitive || target == typeof(decimal)) return Convert.ChangeType(text, target, Inv);
            if (target == typeof(TimeSpan)) return TimeSpan.Parse(text, Inv);
            if (target == typeof(DateTime)) return DateTime.Parse(text, Inv);
            if (target == typeof(Uri)) return new Uri(text, UriKind.RelativeOrAbsolute);
            if (target == typeof(Type)) return typeof(BindableObject).Assembly.GetType("Xamarin.Forms." + text) ?? Type.GetType(text, true);
            if (target == typeof(Color)) return ToColor(text);
            if (target == typeof(Thickness))
            {
                var d = text.Split(',').Select(p => double.Parse(p, Inv)).ToArray();
                return d.Length == 1 ? new Thickness(d[0], d[0], d[0], d[0]) : d.Length == 2 ? new Thickness(d[0], d[1], d[0], d[1]) : new Thickness(d[0], d[1], d[2], d[3]);
            }
            if (target == typeof(GridLength)) return ToGridLength(text);
            if (target == typeof(RowDefinitionCollection))
            {
                var rows = new RowDefinitionCollection();
                foreach (var p in text.Split(',')) rows.Add(new RowDefinition { Height = ToGridLength(p) });
                return rows;
            }
            if (target == typeof(ColumnDefinitionCollection))
            {
                var cols = new ColumnDefinitionCollection();
                foreach (var p in text.Split(',')) cols.Add(new ColumnDefinition { Width = ToGridLength(p) });
                return cols;
            }
            if (typeof(ImageSource).IsAssignableFrom(target)) return ImageSource.FromFile(text);
            var named = StaticMember(target, text);
            if (named != null) return named;
            var op = target.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == target && m.GetParameters()[0].ParameterType == typeof(string));
            if (op != null) return op.Invoke(null, new object[] { text });
            return Convert.ChangeType(text, target, Inv);
        }

        static object StaticMember(Type t, string name)
        {
            const BindingFlags f = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
            var fi = t.GetField(name, f);
            if (fi != null && fi.FieldType == t) return fi.GetValue(null);
            var pi = t.GetProperty(name, f);
            return pi != null && pi.PropertyType == t ? pi.GetValue(null) : null;
        }

        static Color ToColor(string text)
        {
            if (text.StartsWith("#")) return Color.FromHex(text);
            var named = StaticMember(typeof(Color), text);
            if (named != null) return (Color)named;
            var k = System.Drawing.Color.FromName(text);
            if (!k.IsKnownColor) throw new FormatException("Unknown color " + text);
            return Color.FromRgb(k.R, k.G, k.B);
        }

        static GridLength ToGridLength(string text)
        {
            text = text.Trim();
            if (text.Equals("Auto", StringComparison.OrdinalIgnoreCase)) return new GridLength(1, GridUnitType.Auto);
            if (text.EndsWith("*")) return new GridLength(text.Length == 1 ? 1 : double.Parse(text.TrimEnd('*'), Inv), GridUnitType.Star);
            return new GridLength(double.Parse(text, Inv), GridUnitType.Absolute);
        }

        /// <summary>
        /// Named sizes are fixed numbers here, whereas Xamarin.Forms asks the platform through
        /// Device.GetNamedSize, so its results differ by device.
        /// </summary>
        static double NamedSize(string text) => text switch
        {
            "Micro" => 10, "Small" => 14, "Medium" => 17, "Large" => 22, "Default" or "Body" => 14,
            "Caption" => 12, "Header" or "Title" => 24, "Subtitle" => 16,
            _ => throw new FormatException("Not a font size: " + text),
        };
    }
}
