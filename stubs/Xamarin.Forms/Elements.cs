// Stand-in for Xamarin.Forms: the element tree (Element, VisualElement, View), name scopes and resource dictionaries; no layout, measuring, focus or visual states.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    /// <summary>
    /// The element tree parents children, passes the binding context down, and re-applies implicit
    /// styles and template bindings whenever ancestry or resources change; size comes only from
    /// SetBounds.
    /// </summary>
    public class ElementEventArgs : EventArgs
    {
        public ElementEventArgs(Element element) { Element = element; }
        public Element Element { get; }
    }

    public class Element : BindableObject
    {
        Element _parent;
        ObservableCollection<Effect> _effects;
        internal readonly List<Element> Kids = new List<Element>(), Extras = new List<Element>();
        internal ResourceDictionary Res;

        public event EventHandler<ElementEventArgs> ChildAdded, ChildRemoved;

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                _parent = value;
                SetInherited(value?.BindingContext);
                RefreshTree();
                OnPropertyChanged();
            }
        }

        public IList<Effect> Effects => _effects = _effects ?? Watch<Effect>(e => e.Element = this, e => e.Element = null);

        internal IEnumerable<Element> LogicalChildrenInternal => Kids;

        public object FindByName(string name)
        {
            for (var e = this; e != null; e = e.Parent)
                if (NameScope.GetNameScope(e) is NameScope ns) return ns.FindByName(name);
            return null;
        }

        protected virtual void OnChildAdded(Element child) => ChildAdded?.Invoke(this, new ElementEventArgs(child));

        protected virtual void OnChildRemoved(Element child) => ChildRemoved?.Invoke(this, new ElementEventArgs(child));

        protected override void OnBindingContextChanged()
        {
            foreach (var k in Kids.Concat(Extras).ToList()) k.SetInherited(BindingContext);
            base.OnBindingContextChanged();
        }

        internal void Adopt(Element child, int index = -1, bool logical = true)
        {
            if (!logical) Extras.Add(child);
            else if (index < 0 || index > Kids.Count) Kids.Add(child);
            else Kids.Insert(index, child);
            child.Parent = this;
            if (logical) OnChildAdded(child);
        }

        internal void Release(Element child)
        {
            if (Kids.Remove(child)) OnChildRemoved(child);
            else Extras.Remove(child);
            if (child.Parent == this) child.Parent = null;
        }

        internal void Swap(object old, object now)
        {
            if (old is Element o) Release(o);
            if (now is Element n) Adopt(n);
        }

        // Ancestry or resources changed: re-resolve implicit styles and template bindings below this element.
        internal void RefreshTree()
        {
            (this as VisualElement)?.ResolveImplicitStyle();
            foreach (var x in Expressions()) if (x.Binding is TemplateBinding) x.Apply();
            foreach (var k in Kids.Concat(Extras).ToList()) k.RefreshTree();
        }

        internal bool TryGetResource(string key, out object value)
        {
            value = null;
            for (var e = this; e != null; e = e.Parent)
                if (e.Res != null && e.Res.TryGetValue(key, out value)) return true;
            return Application.Current?.Res?.TryGetValue(key, out value) == true;
        }

        internal ResourceDictionary GetResources()
        {
            if (Res == null) (Res = new ResourceDictionary()).Changed += RefreshTree;
            return Res;
        }

        internal void SetResources(ResourceDictionary value)
        {
            if (Res != null) Res.Changed -= RefreshTree;
            Res = value;
            if (value != null) value.Changed += RefreshTree;
            RefreshTree();
        }

        internal static ObservableCollection<T> Watch<T>(Action<T> added, Action<T> removed)
        {
            var c = new ObservableCollection<T>();
            c.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (T x in e.OldItems) removed(x);
                if (e.NewItems != null) foreach (T x in e.NewItems) added(x);
            };
            return c;
        }
    }

    // Child collection that parents its items (logical children, or gesture recognizers and spans that only inherit the context).
    internal sealed class ElementList<T> : ObservableCollection<T>
    {
        readonly Element _owner;
        readonly bool _logical;

        internal ElementList(Element owner, bool logical) { _owner = owner; _logical = logical; }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (item is Element e) _owner.Adopt(e, index, _logical);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            if (item is Element e) _owner.Release(e);
        }

        protected override void SetItem(int index, T item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            while (Count > 0) RemoveItem(Count - 1);
        }
    }

    internal sealed class NameScope
    {
        static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(NameScope), typeof(NameScope), null);
        readonly Dictionary<string, object> _names = new Dictionary<string, object>();

        /// <summary>
        /// A repeated name overwrites the earlier entry here; Xamarin.Forms throws
        /// ArgumentException for a duplicate name.
        /// </summary>
        public void Register(string name, object scopedElement) => _names[name] = scopedElement;
        public object FindByName(string name) => _names.TryGetValue(name, out var o) ? o : null;
        public string NameOf(object scopedElement) => _names.FirstOrDefault(kv => kv.Value == scopedElement).Key;
        public static NameScope GetNameScope(BindableObject bindable) => (NameScope)bindable.GetValue(NameScopeProperty);
        public static void SetNameScope(BindableObject bindable, NameScope value) => bindable.SetValue(NameScopeProperty, value);
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => (T)element.FindByName(name);
    }

    public class ResourceDictionary
    {
        readonly Dictionary<string, object> _items = new Dictionary<string, object>();

        internal event Action Changed;

        public object this[string index]
        {
            get => _items.TryGetValue(index, out var v) ? v : throw new KeyNotFoundException($"The resource '{index}' is not present in the dictionary.");
            set { _items[index] = value; Changed?.Invoke(); }
        }

        public void Add(string key, object value)
        {
            _items.Add(key, value);
            // Only a Style value raises Changed, so adding any other resource refreshes nothing;
            // Xamarin.Forms reports a change for every added value.
            if (value is Style) Changed?.Invoke();
        }

        public void Add(Style implicitStyle) => Add(implicitStyle.TargetType.FullName, implicitStyle);
        internal bool TryGetValue(string key, out object value) => _items.TryGetValue(key, out value);
    }

    internal interface ICommandSource
    {
        ICommand Command { get; }
        object CommandParameter { get; }
    }

    public class VisualElement : Element, IAnimatable
    {
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true,
            coerceValue: (b, v) => (bool)v && (!(b is ICommandSource c) || c.Command == null || c.Command.CanExecute(c.CommandParameter)));
        internal static readonly BindableProperty TranslationYProperty = BindableProperty.Create(nameof(TranslationY), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty RotationProperty = BindableProperty.Create(nameof(Rotation), typeof(double), typeof(VisualElement), 0d);
        internal static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty AnchorYProperty = BindableProperty.Create(nameof(AnchorY), typeof(double), typeof(VisualElement), .5d);
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(VisualElement), null,
            propertyChanged: (b, o, n) => { ((Style)o)?.Unapply(b, StyleLayer); ((Style)n)?.Apply(b, StyleLayer); });
        internal static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(double), typeof(VisualElement), -1d);
        internal static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(double), typeof(VisualElement), -1d);

        ObservableCollection<TriggerBase> _triggers;
        Style _implicitStyle;
        double _x, _y;

        public VisualElement() { ResolveImplicitStyle(); }

        public event EventHandler SizeChanged;

        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public double AnchorY { get => (double)GetValue(AnchorYProperty); set => SetValue(AnchorYProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        public double Width => (double)GetValue(WidthProperty);
        public double Height => (double)GetValue(HeightProperty);
        public Rectangle Bounds => new Rectangle(_x, _y, Width, Height);

        public ResourceDictionary Resources { get => GetResources(); set => SetResources(value); }

        public IList<TriggerBase> Triggers => _triggers = _triggers ?? Watch<TriggerBase>(t => t.Attach(this), t => t.Detach(this));

        /// <summary>
        /// Both do nothing here; Xamarin.Forms counts nested batches and raises BatchCommitted when
        /// the outermost one ends.
        /// </summary>
        public void BatchBegin() { }
        public void BatchCommit() { }

        protected virtual void OnSizeAllocated(double width, double height) { }

        // What a layout pass would do: set the bounds and report a size change.
        internal void SetBounds(Rectangle bounds)
        {
            _x = bounds.X;
            _y = bounds.Y;
            bool sized = bounds.Width != Width || bounds.Height != Height;
            SetValue(WidthProperty, bounds.Width);
            SetValue(HeightProperty, bounds.Height);
            if (!sized) return;
            OnSizeAllocated(bounds.Width, bounds.Height);
            SizeChanged?.Invoke(this, EventArgs.Empty);
        }

        // The implicit style: for this type, then base types whose style has ApplyToDerivedTypes; nearest dictionary up the tree, then the Application's.
        internal void ResolveImplicitStyle()
        {
            Style found = null;
            for (var t = GetType(); found == null && t != typeof(Element); t = t.BaseType)
                if (TryGetResource(t.FullName, out var o) && o is Style s && (t == GetType() || s.ApplyToDerivedTypes)) found = s;
            if (found == _implicitStyle) return;
            _implicitStyle?.Unapply(this, ImplicitLayer);
            _implicitStyle = found;
            found?.Apply(this, ImplicitLayer);
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));

        ElementList<IGestureRecognizer> _gestures;

        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public IList<IGestureRecognizer> GestureRecognizers => _gestures = _gestures ?? new ElementList<IGestureRecognizer>(this, false);

        // Command/CommandParameter changed on a button: follow CanExecute into IsEnabled.
        internal static void CommandChanged(BindableObject b, object oldValue, object newValue)
        {
            var v = (View)b;
            if (oldValue is ICommand o) o.CanExecuteChanged -= v.OnCanExecuteChanged;
            if (newValue is ICommand n) n.CanExecuteChanged += v.OnCanExecuteChanged;
            v.Refresh(IsEnabledProperty);
        }

        void OnCanExecuteChanged(object sender, EventArgs e) => Refresh(IsEnabledProperty);
    }
}
