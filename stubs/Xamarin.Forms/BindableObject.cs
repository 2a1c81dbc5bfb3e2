// Stand-in for Xamarin.Forms: BindableObject/BindableProperty with layered values (trigger > local > style > implicit style > inherited); no dynamic resources, read-only keys or dispatcher checks.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource }

    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
    public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
    public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
    public delegate object CoerceValueDelegate(BindableObject bindable, object value);
    public delegate object CreateDefaultValueDelegate(BindableObject bindable);

    public sealed class BindableProperty
    {
        internal readonly ValidateValueDelegate Validate;
        internal readonly BindingPropertyChangedDelegate Changed;
        internal readonly BindingPropertyChangingDelegate Changing;
        internal readonly CoerceValueDelegate Coerce;
        internal readonly CreateDefaultValueDelegate Creator;

        BindableProperty(string name, Type type, Type declaringType, object defaultValue, BindingMode mode, ValidateValueDelegate validate,
            BindingPropertyChangedDelegate changed, BindingPropertyChangingDelegate changing, CoerceValueDelegate coerce, CreateDefaultValueDelegate creator)
        {
            PropertyName = name;
            ReturnType = type;
            DeclaringType = declaringType;
            // A default of another type is converted to the return type here; Xamarin.Forms
            // instead throws an ArgumentException when a non-null default is not an instance of
            // the return type.
            DefaultValue = Values.ConvertTo(defaultValue, type);
            DefaultBindingMode = mode == BindingMode.Default ? BindingMode.OneWay : mode;
            Validate = validate;
            Changed = changed;
            Changing = changing;
            Coerce = coerce;
            Creator = creator;
        }

        public string PropertyName { get; }
        public Type ReturnType { get; }
        internal Type DeclaringType { get; }
        public object DefaultValue { get; }
        internal BindingMode DefaultBindingMode { get; }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null,
            BindingPropertyChangingDelegate propertyChanging = null, CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator);

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null,
            BindingPropertyChangingDelegate propertyChanging = null, CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator);

        internal object GetDefault(BindableObject b) => Creator != null ? Creator(b) : DefaultValue;

        public override string ToString() => DeclaringType?.Name + "." + PropertyName;
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        internal const int TriggerLayer = 0, LocalLayer = 1, StyleLayer = 2, ImplicitLayer = 3, InheritedLayer = 4;

        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject), null,
            propertyChanged: (b, o, n) => b.ContextChanged());

        internal sealed class LayerValue { public int Layer; public object Owner, Value; public bool HasValue; public BindingExpression Expr; }

        sealed class Slot { public object Value, Default; public readonly List<LayerValue> Entries = new List<LayerValue>(); }

        readonly Dictionary<BindableProperty, Slot> _slots = new Dictionary<BindableProperty, Slot>();
        List<BindingExpression> _clrBindings;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// PropertyChanging and BindingContextChanged are internal in this stub; in Xamarin.Forms
        /// both are public events on BindableObject.
        /// </summary>
        internal event PropertyChangingEventHandler PropertyChanging;
        internal event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        internal object InheritedContext => Find(BindingContextProperty, InheritedLayer, null)?.Value;

        public object GetValue(BindableProperty property)
        {
            var s = GetSlot(property, property.Creator != null);
            return s != null ? s.Value : property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            var e = Find(property, LocalLayer, null);
            if (e?.Expr != null && e.Expr.Mode != BindingMode.TwoWay && e.Expr.Mode != BindingMode.OneWayToSource) { e.Expr.Detach(); e.Expr = null; }
            SetLayer(property, LocalLayer, null, value);
        }

        /// <summary>
        /// ClearValue is internal in this stub, while Xamarin.Forms makes
        /// ClearValue(BindableProperty) public, so only code inside this assembly can drop a local
        /// value back to the lower layers or the default.
        /// </summary>
        internal void ClearValue(BindableProperty property) => ClearLayer(property, LocalLayer, null);

        public void SetBinding(BindableProperty targetProperty, BindingBase binding) => SetBindingAt(targetProperty, LocalLayer, null, binding);

        internal void SetClrBinding(PropertyInfo property, BindingBase binding)
        {
            _clrBindings = _clrBindings ?? new List<BindingExpression>();
            foreach (var old in _clrBindings.Where(x => x.Clr == property).ToList()) { old.Detach(); _clrBindings.Remove(old); }
            var expr = new BindingExpression(binding, this, null, property, LocalLayer, null);
            _clrBindings.Add(expr);
            expr.Apply();
        }

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null) => PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));

        internal IEnumerable<BindingExpression> Expressions() =>
            _slots.Values.SelectMany(s => s.Entries).Select(e => e.Expr).Where(x => x != null).Concat(_clrBindings ?? Enumerable.Empty<BindingExpression>()).ToList();

        internal void SetInherited(object context)
        {
            SetLayer(BindingContextProperty, InheritedLayer, null, context);
            Find(BindingContextProperty, LocalLayer, null)?.Expr?.Apply();
        }

        void ContextChanged()
        {
            foreach (var x in Expressions()) if (x.Property != BindingContextProperty) x.Apply();
            OnBindingContextChanged();
        }

        Slot GetSlot(BindableProperty p, bool create)
        {
            if (!_slots.TryGetValue(p, out var s) && create)
            {
                var d = p.GetDefault(this);
                _slots[p] = s = new Slot { Value = d, Default = d };
            }
            return s;
        }

        LayerValue Find(BindableProperty p, int layer, object owner) => Find(GetSlot(p, false), layer, owner);

        static LayerValue Find(Slot s, int layer, object owner) => s?.Entries.FirstOrDefault(e => e.Layer == layer && e.Owner == owner);

        LayerValue Ensure(BindableProperty p, int layer, object owner)
        {
            var s = GetSlot(p, true);
            var e = Find(s, layer, owner);
            if (e != null) s.Entries.Remove(e);
            s.Entries.Add(e = e ?? new LayerValue { Layer = layer, Owner = owner });
            return e;
        }

        internal void SetLayer(BindableProperty p, int layer, object owner, object value, BindingExpression from = null)
        {
            value = Values.ConvertTo(value, p.ReturnType);
            if (p.Validate != null && !p.Validate(this, value)) throw new ArgumentException($"Value is an invalid value for {p.PropertyName}", nameof(value));
            var e = Ensure(p, layer, owner);
            e.Value = value;
            e.HasValue = true;
            Refresh(p, from);
        }

        internal void SetBindingAt(BindableProperty p, int layer, object owner, BindingBase binding)
        {
            var e = Ensure(p, layer, owner);
            e.Expr?.Detach();
            e.Expr = new BindingExpression(binding, this, p, null, layer, owner);
            e.Expr.Apply();
        }

        internal void ClearLayer(BindableProperty p, int layer, object owner)
        {
            var s = GetSlot(p, false);
            var e = Find(s, layer, owner);
            if (e == null) return;
            e.Expr?.Detach();
            s.Entries.Remove(e);
            Refresh(p);
        }

        internal void Refresh(BindableProperty p, BindingExpression from = null)
        {
            var s = GetSlot(p, true);
            LayerValue top = null;
            foreach (var e in s.Entries) if (e.HasValue && (top == null || e.Layer <= top.Layer)) top = e;
            var nv = top != null ? top.Value : s.Default;
            if (p.Coerce != null) nv = p.Coerce(this, nv);
            var old = s.Value;
            if (Same(p, old, nv)) return;
            p.Changing?.Invoke(this, old, nv);
            OnPropertyChanging(p.PropertyName);
            s.Value = nv;
            p.Changed?.Invoke(this, old, nv);
            if (!Same(p, s.Value, nv)) return;
            foreach (var e in s.Entries.ToList()) if (e.Expr != null && e.Expr != from) e.Expr.PushBack(nv);
            OnPropertyChanged(p.PropertyName);
        }

        static bool Same(BindableProperty p, object a, object b) => p == BindingContextProperty ? ReferenceEquals(a, b) : Equals(a, b);
    }

    internal static class Values
    {
        internal static object ConvertTo(object value, Type type)
        {
            if (type == null || type == typeof(object)) return value;
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null) return type.IsValueType && t == type ? Activator.CreateInstance(type) : null;
            if (t.IsInstanceOfType(value)) return value;
            if (t == typeof(string)) return Convert.ToString(value, CultureInfo.CurrentCulture);
            if (value is string s) return Xaml.TypeConversion.ConvertTo(s, t);
            if (t.IsEnum && value is IConvertible) return Enum.ToObject(t, value);
            if (value is IConvertible && (t.IsPrimitive || t == typeof(decimal))) return Convert.ChangeType(value, t, CultureInfo.CurrentCulture);
            var op = t.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == t && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            return op != null ? op.Invoke(null, new[] { value }) : value;
        }

        internal static bool Matches(object actual, object expected)
        {
            if (expected is string && actual != null && !(actual is string)) expected = ConvertTo(expected, actual.GetType());
            return Equals(actual, expected);
        }
    }
}
