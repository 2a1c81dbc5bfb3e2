// Stand-in for Xamarin.Forms: the binding engine (Binding, TemplateBinding, dotted/indexed paths over INotifyPropertyChanged); no RelativeSource, MultiBinding or UpdateSourceEventName.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>
    /// There is no TargetNullValue here, so a null source value is never swapped for a replacement;
    /// Xamarin.Forms BindingBase offers TargetNullValue for that.
    /// </summary>
    public abstract class BindingBase
    {
        Step[] _steps;

        internal BindingBase() { }

        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object FallbackValue { get; set; }

        internal abstract string PathText { get; }
        internal abstract IValueConverter Conv { get; }
        internal abstract object ConvParam { get; }
        internal Step[] Steps => _steps = _steps ?? Step.Parse(PathText);

        internal object Convert(object value, Type targetType)
        {
            if (Conv != null) value = Conv.Convert(value, targetType, ConvParam, CultureInfo.CurrentUICulture);
            if (StringFormat != null && value != Binding.DoNothing && (targetType == typeof(string) || targetType == typeof(object)))
                value = string.Format(CultureInfo.CurrentCulture, StringFormat, value);
            return value;
        }
    }

    /// <summary>
    /// Only the parameterless constructor exists in this stub; Xamarin.Forms also offers a
    /// constructor taking the path, mode, converter, converter parameter, string format and source.
    /// </summary>
    public sealed class Binding : BindingBase
    {
        public static readonly object DoNothing = new object();

        public Binding() { }

        public string Path { get; set; }
        public object Source { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }

        internal override string PathText => Path;
        internal override IValueConverter Conv => Converter;
        internal override object ConvParam => ConverterParameter;
    }

    public sealed class TemplateBinding : BindingBase
    {
        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }

        internal override string PathText => Path;
        internal override IValueConverter Conv => Converter;
        internal override object ConvParam => ConverterParameter;
    }

    internal sealed class Step
    {
        public string Name, Index;

        internal static Step[] Parse(string path)
        {
            var list = new List<Step>();
            foreach (var part in (path ?? "").Split('.'))
            {
                var p = part.Trim();
                int b = p.IndexOf('[');
                var name = b < 0 ? p : p.Substring(0, b).Trim();
                if (name.Length > 0) list.Add(new Step { Name = name });
                while (b >= 0)
                {
                    int e = p.IndexOf(']', b);
                    list.Add(new Step { Index = p.Substring(b + 1, e - b - 1).Trim() });
                    b = p.IndexOf('[', e);
                }
            }
            return list.ToArray();
        }
    }

    // One applied binding: a BindableProperty (at a value layer) or a plain CLR property of one target object.
    internal sealed class BindingExpression
    {
        static readonly Dictionary<(Type, string), PropertyInfo> Props = new Dictionary<(Type, string), PropertyInfo>();

        internal readonly BindingBase Binding;
        internal readonly BindableProperty Property;
        internal readonly PropertyInfo Clr;
        readonly BindableObject _target;
        readonly int _layer;
        readonly object _owner;
        readonly List<(INotifyPropertyChanged, PropertyChangedEventHandler)> _subs = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        object _leaf;
        Step _leafStep;
        bool _detached;

        internal BindingExpression(BindingBase binding, BindableObject target, BindableProperty property, PropertyInfo clr, int layer, object owner)
        {
            Binding = binding;
            _target = target;
            Property = property;
            Clr = clr;
            _layer = layer;
            _owner = owner;
        }

        internal BindingMode Mode => Binding.Mode != BindingMode.Default ? Binding.Mode : Property?.DefaultBindingMode ?? BindingMode.OneWay;

        Type TargetType => Property?.ReturnType ?? Clr.PropertyType;

        internal void Detach()
        {
            _detached = true;
            Unsubscribe();
        }

        internal void Apply()
        {
            if (_detached) return;
            Unsubscribe();
            _leaf = null;
            object src;
            if (Binding is TemplateBinding)
            {
                src = TemplatedParentOf(_target as Element);
                if (src == null) return;
            }
            else src = ((Binding)Binding).Source ?? (Property == BindableObject.BindingContextProperty ? _target.InheritedContext : _target.BindingContext);
            var mode = Mode;
            bool ok = Walk(src, mode == BindingMode.OneWay || mode == BindingMode.TwoWay, out var value);
            if (mode == BindingMode.OneWayToSource)
            {
                if (Property != null) PushBack(_target.GetValue(Property));
                return;
            }
            value = ok ? Binding.Convert(value, TargetType) : Binding.FallbackValue ?? Property?.GetDefault(_target);
            if (value == Xamarin.Forms.Binding.DoNothing) return;
            try { value = Values.ConvertTo(value, TargetType); }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is ArgumentException || ex is OverflowException) { return; }
            if (Property != null) _target.SetLayer(Property, _layer, _owner, value, this);
            else Clr.SetValue(_target, value);
        }

        internal void PushBack(object value)
        {
            var mode = Mode;
            if (_detached || mode != BindingMode.TwoWay && mode != BindingMode.OneWayToSource || _leaf == null) return;
            if (_leafStep.Name == null)
            {
                if (_leaf is IList l && int.TryParse(_leafStep.Index, out var i)) l[i] = value;
                return;
            }
            var p = Prop(_leaf.GetType(), _leafStep.Name);
            if (p == null || !p.CanWrite) return;
            if (Binding.Conv != null) value = Binding.Conv.ConvertBack(value, p.PropertyType, Binding.ConvParam, CultureInfo.CurrentUICulture);
            if (value != Xamarin.Forms.Binding.DoNothing) p.SetValue(_leaf, Values.ConvertTo(value, p.PropertyType));
        }

        bool Walk(object src, bool listen, out object value)
        {
            value = src;
            var steps = Binding.Steps;
            for (int i = 0; i < steps.Length; i++)
            {
                if (value == null) return false;
                var st = steps[i];
                if (listen && value is INotifyPropertyChanged npc)
                {
                    var name = st.Name ?? "Item[]";
                    PropertyChangedEventHandler h = (s, e) => { if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name) Apply(); };
                    npc.PropertyChanged += h;
                    _subs.Add((npc, h));
                }
                if (i == steps.Length - 1) { _leaf = value; _leafStep = st; }
                if (!TryGet(value, st, out value)) return false;
            }
            return true;
        }

        void Unsubscribe()
        {
            foreach (var (o, h) in _subs) o.PropertyChanged -= h;
            _subs.Clear();
        }

        static bool TryGet(object o, Step st, out object v)
        {
            v = null;
            try
            {
                if (st.Name != null)
                {
                    var p = Prop(o.GetType(), st.Name);
                    if (p != null) v = p.GetValue(o);
                    return p != null;
                }
                int.TryParse(st.Index, out var i);
                if (o is IList list) { if (i < 0 || i >= list.Count) return false; v = list[i]; return true; }
                var ix = o.GetType().GetProperties().FirstOrDefault(p => p.GetIndexParameters().Length == 1);
                if (ix != null) { v = ix.GetValue(o, new[] { Values.ConvertTo(st.Index, ix.GetIndexParameters()[0].ParameterType) }); return true; }
                if (o is IEnumerable en) { var items = en.Cast<object>().Skip(i).Take(1).ToList(); v = items.FirstOrDefault(); return items.Count == 1; }
            }
            catch (Exception) { }
            return false;
        }

        static PropertyInfo Prop(Type t, string name)
        {
            lock (Props)
            {
                if (Props.TryGetValue((t, name), out var p)) return p;
                for (var x = t; x != null && p == null; x = x.BaseType)
                    p = x.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                return Props[(t, name)] = p;
            }
        }

        static Element TemplatedParentOf(Element e)
        {
            for (; e?.Parent != null; e = e.Parent)
                if (e.Parent is TemplatedView tv && tv.TemplateRoot == e) return tv;
            return null;
        }
    }
}
