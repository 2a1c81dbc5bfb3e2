/*
 * Shows a templated header that opens and closes a drop-down panel on the current page when
 * tapped. Each tap flips IsExpanded, and its change callback does the real work. Opening builds a
 * view from ContentTemplate, places it in the page's root Grid below the first row, fades it in
 * and shows the page view named "_overlay". Closing removes that view and hides the overlay. Taps
 * on the header, the panel or the overlay all lead to ToggleDropDown. The current page must be a
 * ContentPage whose Content is a Grid, or the casts throw.
 */
using System;
using System.Linq;
using Prism.Common;
using Prism.Unity;
using Xamarin.Forms;

namespace Cyrivia.Controls
{
    class NavBarDropDown : TemplatedView
    {
        public static BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(string), typeof(NavBarDropDown), default);

        public static BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(NavBarDropDown), default(bool), propertyChanged: (b, o, n) => 
                ((NavBarDropDown)b).OnIsExpandedPropertyChanged());

        public static BindableProperty ContentTemplateProperty =
            BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(NavBarDropDown), default);

        /// <summary>
        /// The panel built on expand, and null while collapsed. It is kept so binding-context
        /// changes reach it and HideDropDown can remove it.
        /// </summary>
        View _contentView;

        /// <summary>
        /// Raised after the panel is shown or hidden, carrying the new IsExpanded value.
        /// </summary>
        public event EventHandler<bool> ExpandStateChanged;

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public DataTemplate ContentTemplate
        {
            get => (DataTemplate)GetValue(ContentTemplateProperty);
            set => SetValue(ContentTemplateProperty, value);
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            // A tap anywhere on the header toggles the drop-down.
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(ToggleDropDown) });
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Forwards a new context to an open panel, since the panel got its context only when
            // it was created.
            if (_contentView != null)
                _contentView.BindingContext = BindingContext;
        }

        void OnIsExpandedPropertyChanged()
        {
            if (IsExpanded)
                ShowDropDown();
            else
                HideDropDown();

            // Raised only after ShowDropDown or HideDropDown has finished.
            ExpandStateChanged?.Invoke(this, IsExpanded);
        }

        View OverlayView => ((ContentPage)PageUtilities.GetCurrentPage(Prism.PrismApplicationBase.Current.MainPage)).Content.FindByName<View>("_overlay");

        Grid GetCurrPageLayoutRoot() => (Grid)((ContentPage)PageUtilities.GetCurrentPage(Prism.PrismApplicationBase.Current.MainPage)).Content;

        void ToggleDropDown()
        {
            IsExpanded = !IsExpanded;
        }

        void ShowDropDown()
        {
            Grid layoutRoot = GetCurrPageLayoutRoot();
            _contentView = (View)ContentTemplate.CreateContent();
            _contentView.BindingContext = BindingContext;
            _contentView.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(ToggleDropDown) });
            Grid.SetRow(_contentView, 1);
            // Covers every row below the first. For example, a root with 3 rows places the panel
            // at row 1 with span 2.
            Grid.SetRowSpan(_contentView, layoutRoot.RowDefinitions.Count - 1);
            layoutRoot.Children.Add(_contentView);

            // Starts the panel hidden so the animation can fade it in: 0 to 1 opacity over 250 ms,
            // ticking every 16 ms.
            _contentView.Opacity = 0;
            new Animation(v => _contentView.Opacity = v, 0.0, 1.0).Commit(_contentView, "dropDownAnim", 16, 250);

            View view = OverlayView;
            view.IsVisible = true;
            // The overlay outlives each panel, so its tap recognizer is added only once, not on
            // every expansion.
            if (!view.GestureRecognizers.Any(gr => gr is TapGestureRecognizer))
                view.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(ToggleDropDown) });
        }

        void HideDropDown()
        {
            GetCurrPageLayoutRoot().Children.Remove(_contentView);
            _contentView = null;
            OverlayView.IsVisible = false;
        }
    }
}
