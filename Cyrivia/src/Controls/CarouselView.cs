/*
 * A templated view that lays its Items side by side in a grid and pages through them by sliding
 * that grid horizontally inside a host view. When the control template's root layout is added as a
 * child, the view looks up the named item grid, the host and two swipe recognizers, and wires
 * their events. Each added item gets its own column and is sized to the host. SelectedItemIndex
 * starts at -1, becomes 0 with the first item, and changes by one per swipe, which also raises
 * SelectedItemIndexChanged. Items must arrive after the template is applied, because adding one
 * uses the grid found at that point.
 */
using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.ComponentModel;

namespace Cyrivia.Controls
{
    /// <summary>
    /// Children declared in XAML go into Items, which triggers the add handling below.
    /// </summary>
    [ContentProperty(nameof(Items))]
    public class CarouselView : TemplatedView, INotifyPropertyChanged
    {
        public event EventHandler<CarouselViewSelectedItemIndexArgs> SelectedItemIndexChanged;

        public static readonly BindableProperty PageIndicatorItemTemplateProperty = BindableProperty.Create(nameof(PageIndicatorItemTemplate), typeof(DataTemplate), typeof(CarouselView), null);

        public static readonly BindableProperty PageIndicatorSelectedItemTemplateProperty = BindableProperty.Create(nameof(PageIndicatorSelectedItemTemplate), typeof(DataTemplate), typeof(CarouselView), null);

        /// <summary>
        /// The default of -1 means nothing is selected; OnCarouselItemAdded compares against this
        /// default to pick the first item.
        /// </summary>
        public static readonly BindableProperty SelectedItemIndexProperty = BindableProperty.Create(nameof(SelectedItemIndex), typeof(int), typeof(CarouselView), -1, propertyChanged: (b, o, n) => ((CarouselView)b).OnSelectedItemIndex());

        public DataTemplate PageIndicatorItemTemplate
        {
            get => (DataTemplate)GetValue(PageIndicatorItemTemplateProperty);
            set => SetValue(PageIndicatorItemTemplateProperty, value);
        }

        public DataTemplate PageIndicatorSelectedItemTemplate
        {
            get => (DataTemplate)GetValue(PageIndicatorSelectedItemTemplateProperty);
            set => SetValue(PageIndicatorSelectedItemTemplateProperty, value);
        }

        public Int32 SelectedItemIndex
        {
            get => (Int32)GetValue(SelectedItemIndexProperty);
            set => SetValue(SelectedItemIndexProperty, value);
        }

        /// <summary>
        /// ObservableCollection raises CollectionChanged on Add, which the constructor hooks to
        /// build the grid.
        /// </summary>
        public IList<View> Items { get; } = new ObservableCollection<View>();

        public CarouselView()
        {
            ((INotifyCollectionChanged)Items).CollectionChanged += ItemCollectionChanged;
        }

        protected override void OnChildAdded(Element childView)
        {
            base.OnChildAdded(childView);

            // Only a direct child, the template root, is treated as the applied template.
            if (childView.Parent == this)
            {
                OnTemplateApplied((Layout)childView);
            }
        }

        void OnSelectedItemIndex()
        {
            SelectedItemIndexChanged?.Invoke(this, new CarouselViewSelectedItemIndexArgs(SelectedItemIndex));
        }

        void ItemCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions are handled; removals, replacements and resets leave the grid's
            // columns and children as they are.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        foreach (View item in e.NewItems)
                        {
                            OnCarouselItemAdded(item);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Programmatic paging goes through the same path as a swipe gesture.
        /// </summary>
        public void Swipe(SwipeDirection direction)
        {
            OnSwiped(this, new SwipedEventArgs(null, direction));
        }

        void OnSwiped(object sender, SwipedEventArgs e)
        {
            // A left swipe moves to the next item, so it does nothing on the last item; a right
            // swipe does nothing on the first.
            if (e.Direction == SwipeDirection.Left && SelectedItemIndex == Items.Count - 1)
                return;

            if (e.Direction == SwipeDirection.Right && SelectedItemIndex == 0)
                return;

            Int32 nextSelItemIndex = SelectedItemIndex;
            // For example, at index 1 with a 300-wide host, a left swipe gives index 2 and
            // animates X from the current -300 to -600.
            nextSelItemIndex += e.Direction == SwipeDirection.Left ? 1 : -1;

            // On each animation tick the grid is moved to the interpolated X, keeping its width,
            // height and Y.
            var anim = new Animation((Double x) =>
            {
                var newBounds = _carouselViewsHost.Bounds;
                newBounds.X = x;
                _carouselViewsHost.LayoutTo(newBounds, 250);
            }, _carouselViewsHost.Bounds.X, -nextSelItemIndex * _carouselViewsHostScrollView.Width, easing: Easing.CubicInOut);

            anim.Commit(this, "ScrollAnimation", length: 250);

            // The index is updated as soon as the animation starts, so SelectedItemIndexChanged
            // fires before the slide finishes.
            SelectedItemIndex = nextSelItemIndex;
        }

        void OnTemplateApplied(Layout rootLayout)
        {
            // Template element names are looked up as written; the swipe recognizers' names must
            // match the template exactly.
            _carouselViewsHost = rootLayout.FindByName<Layout<View>>("_itemsHost");
            _carouselViewsHostScrollView = rootLayout.FindByName<Layout>("_scrollHost");
            // Width and height are only known after layout, so item sizing is redone whenever the
            // host is resized.
            _carouselViewsHostScrollView.SizeChanged += ScrollHostSizeChanged;
            rootLayout.FindByName<SwipeGestureRecognizer>("_leftSwipeGesure").Swiped += OnSwiped;
            rootLayout.FindByName<SwipeGestureRecognizer>("_rightSwipeGesure").Swiped += OnSwiped;
        }

        void OnCarouselItemAdded(View newItem)
        {
            var grid = (Grid)_carouselViewsHost;

            // One auto-width column is added per item, so the column count tracks the child count.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

            // The first item stays in the default column 0; later items go to the column equal to
            // the current child count, so the third item lands in column 2.
            if (grid.Children.Count > 0)
                newItem.SetValue(Grid.ColumnProperty, grid.Children.Count);

            SetCarouselItemSize(newItem);
            grid.Children.Add(newItem);
            SetCarouselItemsHostSize();

            // The first item added while nothing is selected becomes selected; later additions
            // keep the current index.
            if ((Int32)SelectedItemIndexProperty.DefaultValue == SelectedItemIndex)
            {
                SelectedItemIndex = 0;
            }
        }

        void ScrollHostSizeChanged(object sender, EventArgs e)
        {
            SetItemsSize();
        }

        void SetItemsSize()
        {
            // -1 is the size a Forms view reports before its first layout, so sizing waits until
            // then.
            if (_carouselViewsHostScrollView.Width == -1 || _carouselViewsHostScrollView.Height == -1)
                return;

            foreach (var child in _carouselViewsHost.Children)
            {
                SetCarouselItemSize(child);
            }

            SetCarouselItemsHostSize();
        }

        void SetCarouselItemSize(View itemView)
        {
            if (_carouselViewsHostScrollView.Width == -1 || _carouselViewsHostScrollView.Height == -1)
                return;

            itemView.WidthRequest = _carouselViewsHostScrollView.Width;
            itemView.HeightRequest = _carouselViewsHostScrollView.Height;
        }

        void SetCarouselItemsHostSize()
        {
            if (_carouselViewsHostScrollView.Width == -1 || _carouselViewsHostScrollView.Height == -1 || SelectedItemIndex == -1)
                return;

            // For example, with index 2, a 300-wide host and 4 items, the grid is placed at X -600
            // with width 1200 and the host's height, so only item 2 shows.
            var newBounds = new Rectangle(-SelectedItemIndex * _carouselViewsHostScrollView.Width, 0, _carouselViewsHostScrollView.Width * Items.Count(), _carouselViewsHostScrollView.Height);

            _carouselViewsHost.LayoutTo(newBounds, 250);
        }

        Layout<View> _carouselViewsHost;
        View _carouselViewsHostScrollView;
    }

    /// <summary>
    /// Carries the index value that was current when SelectedItemIndexChanged was raised.
    /// </summary>
    public class CarouselViewSelectedItemIndexArgs : EventArgs
    {
        public int SelectedItemIndex { get; }

        public CarouselViewSelectedItemIndexArgs(int selectedItemIndex)
        {
            SelectedItemIndex = selectedItemIndex;
        }
    }
}
