/*
 * Draws one view per page into the layout that the control template supplies. The view at
 * SelectedItemIndex comes from SelectedItemTemplate and every other view from ItemTemplate.
 * OnChildAdded captures the template's root layout. From then on, any change to either template,
 * the count or the selected index rebuilds the whole row through UpdateItems. Nothing is drawn
 * until the layout, both templates and a nonzero count are all present.
 */
using Xamarin.Forms;

namespace Cyrivia.Controls
{
    class PageIndicator : TemplatedView
    {
        public static readonly BindableProperty ItemTemplateProperty  =
            BindableProperty.Create(
                    propertyName: nameof(ItemTemplate),
                    returnType: typeof(DataTemplate),
                    declaringType: typeof(PageIndicator),
                    propertyChanged: (b, o, n) => ((PageIndicator)b).OnItemTemplateChanged());

        public static readonly BindableProperty SelectedItemTemplateProperty =
            BindableProperty.Create(
                    propertyName: nameof(SelectedItemTemplate),
                    returnType: typeof(DataTemplate),
                    declaringType: typeof(PageIndicator),
                    propertyChanged: (b, o, n) => ((PageIndicator)b).OnSelectedItemTemplateChanged());

        public static readonly BindableProperty ItemCountProperty  =
            BindableProperty.Create(
                    propertyName: nameof(ItemCount),
                    returnType: typeof(int),
                    declaringType: typeof(PageIndicator),
                    defaultValue: 0,
                    propertyChanged: (b, o, n) => ((PageIndicator)b).OnItemCountChanged());

        /// <summary>
        /// The default of -1 matches no loop index, so no item is drawn as selected.
        /// </summary>
        public static readonly BindableProperty SelectedItemIndexProperty  =
            BindableProperty.Create(
                    propertyName: nameof(SelectedItemIndex),
                    returnType: typeof(int),
                    declaringType: typeof(PageIndicator),
                    defaultValue: -1,
                    propertyChanged: (b, o, n) => ((PageIndicator)b).OnSelectedItemIndexChanged());


        public static readonly BindableProperty SpacingProperty  =
            BindableProperty.Create(
                    propertyName: nameof(Spacing),
                    returnType: typeof(double),
                    declaringType: typeof(PageIndicator),
                    defaultValue: 5d);

        /// <summary>
        /// Root of the control template, which must be a Layout&lt;View&gt; for the cast to
        /// succeed. The item views are created inside it.
        /// </summary>
        Layout<View> _itemLayout;

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public DataTemplate SelectedItemTemplate
        {
            get => (DataTemplate)GetValue(SelectedItemTemplateProperty);
            set => SetValue(SelectedItemTemplateProperty, value);
        }

        public int ItemCount
        {
            get => (int)GetValue(ItemCountProperty);
            set => SetValue(ItemCountProperty, value);
        }

        public int SelectedItemIndex
        {
            get => (int)GetValue(SelectedItemIndexProperty);
            set => SetValue(SelectedItemIndexProperty, value);
        }

        public double Spacing
        {
            get => (double)GetValue(SpacingProperty);
            set => SetValue(SpacingProperty, value);
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);

            // Only a child whose parent is this control itself is taken as the item layout. The
            // layout is then filled at once, because the properties may already be set.
            if (child.Parent == this)
            {
                _itemLayout = (Layout<View>)child;
                UpdateItems();
            }
        }

        void OnItemTemplateChanged()
        {
            UpdateItems();
        }

        void OnSelectedItemTemplateChanged()
        {
            UpdateItems();
        }

        void OnItemCountChanged()
        {
            UpdateItems();
        }

        void OnSelectedItemIndexChanged()
        {
            UpdateItems();
        }

        void UpdateItems()
        {
            // On this early return the layout's existing children are left untouched.
            if (_itemLayout == null || ItemCount == 0 || ItemTemplate == null || SelectedItemTemplate == null)
                return;

            var selIndex = SelectedItemIndex;
            var selTemplate = SelectedItemTemplate;
            var template = ItemTemplate;

            // Batching groups the clear and the adds into one layout update instead of one per
            // child.
            _itemLayout.BatchBegin();
            _itemLayout.Children.Clear();
            for (var i = 0; i < ItemCount; ++i)
            {
                // For example, ItemCount 4 and SelectedItemIndex 2 give normal, normal, selected,
                // normal. An index of -1 or one past the count gives all normal items.
                var itemTemplate = selIndex == i ? selTemplate : template;
                // Each item is a new instance from CreateContent, so the items share no view
                // objects.
                _itemLayout.Children.Add((View)itemTemplate.CreateContent());
            }
            _itemLayout.BatchCommit();
        }
    }
}
