// Stand-in for Xamarin.Forms: Application, pages, navigation and modal stacks, alerts as queued requests; no toolbars, titles, tabbed or master-detail pages, animations of page transitions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Application : Element
    {
        Page _mainPage;
        internal readonly List<Page> Modals = new List<Page>();

        public Application() { Current = this; }

        public static Application Current { get; set; }

        public ResourceDictionary Resources { get => GetResources(); set => SetResources(value); }

        // Setting the main page closes the modal stack, as the Android platform does.
        public Page MainPage
        {
            get => _mainPage;
            set
            {
                if (_mainPage == value) return;
                var shown = TopPage?.Appeared == true;
                while (Modals.Count > 0) PopModal();
                if (_mainPage != null)
                {
                    _mainPage.SendDisappearing();
                    Release(_mainPage);
                }
                _mainPage = value;
                if (value != null) Adopt(value);
                if (shown) value?.SendAppearing();
                OnPropertyChanged();
            }
        }

        internal Page TopPage => Modals.Count > 0 ? Modals[Modals.Count - 1] : MainPage;

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        internal void SendStart() => OnStart();
        internal void SendSleep() => OnSleep();
        internal void SendResume() => OnResume();

        internal void PushModal(Page page)
        {
            var top = TopPage;
            var shown = top?.Appeared != false;
            top?.SendDisappearing();
            Modals.Add(page);
            Adopt(page, logical: false);
            if (shown) page.SendAppearing();
        }

        internal Page PopModal()
        {
            if (Modals.Count == 0) return null;
            var page = Modals[Modals.Count - 1];
            var shown = page.Appeared;
            Modals.RemoveAt(Modals.Count - 1);
            page.SendDisappearing();
            Release(page);
            if (shown) TopPage?.SendAppearing();
            return page;
        }
    }

    /// <summary>
    /// Xamarin.Forms INavigation also declares PushAsync, PopAsync, PopToRootAsync,
    /// InsertPageBefore, RemovePage and animated overloads. This stub has only the two stacks and
    /// the modal calls, and Page.Navigation is internal rather than public.
    /// </summary>
    internal interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        Task PushModalAsync(Page page);
        Task<Page> PopModalAsync();
    }

    // A page's Navigation: the nearest NavigationPage up the tree for the stack, the Application for modals.
    internal sealed class PageNavigation : INavigation
    {
        readonly Page _page;

        internal PageNavigation(Page page) { _page = page; }

        NavigationPage Host
        {
            get
            {
                for (Element e = _page; e != null; e = e.Parent)
                    if (e is NavigationPage n) return n;
                return null;
            }
        }

        public IReadOnlyList<Page> NavigationStack => Host?.Stack ?? (IReadOnlyList<Page>)new Page[0];
        public IReadOnlyList<Page> ModalStack => Application.Current?.Modals ?? (IReadOnlyList<Page>)new Page[0];

        public Task PushModalAsync(Page page)
        {
            Application.Current.PushModal(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => Task.FromResult(Application.Current?.PopModal());
    }

    internal class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(Page page) { Page = page; }
        internal Page Page { get; }
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness));

        INavigation _navigation;
        internal bool Appeared;

        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        internal INavigation Navigation => _navigation = _navigation ?? new PageNavigation(this);

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }

        // The default closes a modal page; a page inside a NavigationPage leaves it to the NavigationPage.
        protected virtual bool OnBackButtonPressed()
        {
            if (!(Parent is Application app) || !app.Modals.Contains(this)) return false;
            app.PopModal();
            return true;
        }

        internal bool SendBackButtonPressed() => OnBackButtonPressed();

        internal virtual void SendAppearing()
        {
            if (Appeared) return;
            Appeared = true;
            OnAppearing();
        }

        internal virtual void SendDisappearing()
        {
            if (!Appeared) return;
            Appeared = false;
            OnDisappearing();
        }

        internal Task DisplayAlert(string title, string message, string cancel) =>
            AlertRequest.Open(title, message, new[] { cancel }, b => (object)null);

        internal Task<bool> DisplayAlert(string title, string message, string accept, string cancel) =>
            AlertRequest.Open(title, message, new[] { accept, cancel }, b => b == accept && accept != null);

        internal Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons) =>
            AlertRequest.Open(title, null, (buttons ?? new string[0]).Concat(new[] { destruction, cancel }).ToArray(), b => b);
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) => ((ContentPage)b).Swap(o, n));

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(Page), true);

        internal readonly List<Page> Stack = new List<Page>();

        /// <summary>
        /// Xamarin.Forms also has a constructor taking the root page. Here the stack starts empty,
        /// so CurrentPage and RootPage are null until the first PushAsync.
        /// </summary>
        public NavigationPage() { }

        internal event EventHandler<NavigationEventArgs> Popped;

        internal Page CurrentPage => Stack.LastOrDefault();
        internal Page RootPage => Stack.FirstOrDefault();


        internal Task PushAsync(Page page)
        {
            var old = CurrentPage;
            Stack.Add(page);
            Adopt(page);
            if (Appeared)
            {
                old?.SendDisappearing();
                page.SendAppearing();
            }
            OnPropertyChanged(nameof(CurrentPage));
            return Task.CompletedTask;
        }

        internal Task<Page> PopAsync()
        {
            if (Stack.Count < 2) return Task.FromResult<Page>(null);
            var page = CurrentPage;
            Stack.RemoveAt(Stack.Count - 1);
            page.SendDisappearing();
            Release(page);
            if (Appeared) CurrentPage.SendAppearing();
            OnPropertyChanged(nameof(CurrentPage));
            Popped?.Invoke(this, new NavigationEventArgs(page));
            return Task.FromResult(page);
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage?.SendBackButtonPressed() == true) return true;
            if (Stack.Count > 1)
            {
                PopAsync();
                return true;
            }
            return base.OnBackButtonPressed();
        }

        internal override void SendAppearing()
        {
            base.SendAppearing();
            CurrentPage?.SendAppearing();
        }

        internal override void SendDisappearing()
        {
            CurrentPage?.SendDisappearing();
            base.SendDisappearing();
        }
    }

    // An open alert or action sheet, answered by the platform's text screen.
    internal sealed class AlertRequest
    {
        readonly Action<string> _answer;

        AlertRequest(string title, string message, IReadOnlyList<string> buttons, Action<string> answer)
        {
            Title = title;
            Message = message;
            Buttons = buttons;
            _answer = answer;
        }

        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }

        public void Answer(string button)
        {
            DialogQueue.Open.Remove(this);
            _answer(button);
        }

        internal static Task<T> Open<T>(string title, string message, string[] buttons, Func<string, T> result)
        {
            var tcs = new TaskCompletionSource<T>();
            DialogQueue.Open.Add(new AlertRequest(title, message, buttons.Where(b => b != null).ToList(), b => tcs.TrySetResult(result(b))));
            return tcs.Task;
        }
    }

    internal static class DialogQueue
    {
        public static readonly List<AlertRequest> Open = new List<AlertRequest>();
    }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.CreateAttached("UseSafeArea", typeof(bool), typeof(Page), false);

    }
}
