// Stand-in for Xamarin.Forms: layouts, templated views and BindableLayout as object trees; no measuring, arranging or ContentPresenter.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum StackOrientation { Vertical, Horizontal }
    /// <summary>
    /// Only Vertical exists in this stub, while Xamarin.Forms also defines Horizontal, Both and
    /// Neither.
    /// </summary>
    public enum ScrollOrientation { Vertical }
    public enum GridUnitType { Absolute, Star, Auto }

    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), default(Thickness));
        public static readonly BindableProperty IsClippedToBoundsProperty = BindableProperty.Create(nameof(IsClippedToBounds), typeof(bool), typeof(Layout), false);

        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsClippedToBounds { get => (bool)GetValue(IsClippedToBoundsProperty); set => SetValue(IsClippedToBoundsProperty, value); }
        public IReadOnlyList<Element> Children => Kids;
    }

    [ContentProperty(nameof(Children))]
    public abstract class Layout<T> : Layout where T : View
    {
        ElementList<T> _children;

        public new IList<T> Children => _children = _children ?? new ElementList<T>(this, true);
    }

    public class TemplatedView : Layout
    {
        public static readonly BindableProperty ControlTemplateProperty = BindableProperty.Create(nameof(ControlTemplate), typeof(ControlTemplate), typeof(TemplatedView), null,
            propertyChanged: (b, o, n) => ((TemplatedView)b).Present());

        internal Element TemplateRoot;

        public ControlTemplate ControlTemplate { get => (ControlTemplate)GetValue(ControlTemplateProperty); set => SetValue(ControlTemplateProperty, value); }

        internal virtual Element Untemplated => null;

        // Shows the template's new root (or, without a template, the content) as the only logical child.
        internal void Present()
        {
            foreach (var k in Kids.ToList()) Release(k);
            TemplateRoot = ControlTemplate?.CreateContent() as Element;
            // With a template set, Content never enters the tree here. In Xamarin.Forms a
            // ContentPresenter inside the template shows it. While a template is set, changing
            // Content does nothing, because the ContentProperty callback only presents when
            // ControlTemplate is null.
            var shown = TemplateRoot ?? Untemplated;
            if (shown != null) Adopt(shown);
        }
    }

    [ContentProperty(nameof(Content))]
    public class ContentView : TemplatedView
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView), null,
            propertyChanged: (b, o, n) => { if (((ContentView)b).ControlTemplate == null) ((ContentView)b).Present(); });

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        internal override Element Untemplated => Content;
    }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical);
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackLayout), 6d);

        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    [ContentProperty(nameof(Content))]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(ScrollOrientation), typeof(ScrollView), ScrollOrientation.Vertical);
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ScrollView), null,
            propertyChanged: (b, o, n) => ((ScrollView)b).Swap(o, n));

        public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(nameof(RowSpacing), typeof(double), typeof(Grid), 6d);
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(Grid), 6d);
        public static readonly BindableProperty RowDefinitionsProperty = BindableProperty.Create(nameof(RowDefinitions), typeof(RowDefinitionCollection), typeof(Grid), null,
            defaultValueCreator: b => new RowDefinitionCollection());
        public static readonly BindableProperty ColumnDefinitionsProperty = BindableProperty.Create(nameof(ColumnDefinitions), typeof(ColumnDefinitionCollection), typeof(Grid), null,
            defaultValueCreator: b => new ColumnDefinitionCollection());

        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }
        public RowDefinitionCollection RowDefinitions { get => (RowDefinitionCollection)GetValue(RowDefinitionsProperty); set => SetValue(RowDefinitionsProperty, value); }
        public ColumnDefinitionCollection ColumnDefinitions { get => (ColumnDefinitionCollection)GetValue(ColumnDefinitionsProperty); set => SetValue(ColumnDefinitionsProperty, value); }

        /// <summary>
        /// The stub offers only SetRow and SetRowSpan, while the Xamarin.Forms Grid also has
        /// SetColumn, SetColumnSpan and the matching Get methods.
        /// </summary>
        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
        public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
    }

    public sealed class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(GridLength), typeof(RowDefinition), GridLength.Star);

        public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
    }

    public sealed class ColumnDefinition : BindableObject
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(GridLength), typeof(ColumnDefinition), GridLength.Star);

        public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
    }

    public sealed class RowDefinitionCollection : ObservableCollection<RowDefinition> { }

    public sealed class ColumnDefinitionCollection : ObservableCollection<ColumnDefinition> { }

    public static class BindableLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Tracker(b).Watch((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Tracker(b).Refresh());
        public static readonly BindableProperty ItemTemplateSelectorProperty = BindableProperty.CreateAttached("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Tracker(b).Refresh());

        static readonly ConditionalWeakTable<BindableObject, ItemsTracker> Trackers = new ConditionalWeakTable<BindableObject, ItemsTracker>();

        internal static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);
        public static void SetItemsSource(BindableObject b, IEnumerable value) => b.SetValue(ItemsSourceProperty, value);
        internal static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);
        internal static DataTemplateSelector GetItemTemplateSelector(BindableObject b) => (DataTemplateSelector)b.GetValue(ItemTemplateSelectorProperty);

        static ItemsTracker Tracker(BindableObject b) => Trackers.GetValue(b, x => new ItemsTracker(() => Regenerate((Layout<View>)x)));

        /// <summary>
        /// Any change of the source, the template or the selector clears and recreates every child.
        /// Xamarin.Forms instead adds, removes or moves only the affected children on a collection
        /// change. So views built for unchanged items do not survive a change in this stub.
        /// </summary>
        static void Regenerate(Layout<View> layout)
        {
            layout.Children.Clear();
            var items = GetItemsSource(layout);
            if (items == null) return;
            foreach (var item in items)
                layout.Children.Add(ElementTemplate.Realize(GetItemTemplate(layout) ?? GetItemTemplateSelector(layout), item, layout) as View
                    ?? new Label { Text = item?.ToString(), BindingContext = item });
        }
    }

    // Follows an items source (and its INotifyCollectionChanged) and rebuilds the generated children on every change.
    internal sealed class ItemsTracker
    {
        readonly System.Action _refresh;
        IEnumerable _source;

        internal ItemsTracker(System.Action refresh) { _refresh = refresh; }

        internal void Watch(IEnumerable source)
        {
            if (_source is INotifyCollectionChanged o) o.CollectionChanged -= Changed;
            _source = source;
            if (source is INotifyCollectionChanged n) n.CollectionChanged += Changed;
            _refresh();
        }

        internal void Refresh() => _refresh();

        void Changed(object sender, NotifyCollectionChangedEventArgs e) => _refresh();
    }
}
