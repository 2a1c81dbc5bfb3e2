// Stand-in for Prism.Forms (Prism.Navigation): ContentPage/NavigationPage navigation only (no Tabbed/MasterDetail/Carousel pages, "../" segments, IConfirmNavigation, IInitialize, IDestructible, page behaviours).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public enum NavigationMode { Back, New }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
        void OnNavigatingTo(INavigationParameters parameters);
    }

    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
    }

    public interface INavigationService
    {
        Task<INavigationResult> GoBackAsync();
        Task<INavigationResult> NavigateAsync(string name);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
    }

    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        object this[string key] { get; }
        bool ContainsKey(string key);
        bool TryGetValue<T>(string key, out T value);
    }

    public class NavigationParameters : INavigationParameters
    {
        readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();
        internal NavigationMode Mode;

        public NavigationParameters() { }

        public NavigationParameters(string query)
        {
            foreach (var pair in (query ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split('=', 2);
                Add(Uri.UnescapeDataString(kv[0]), kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "");
            }
        }

        public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;
        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));
        public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);

        public bool TryGetValue<T>(string key, out T value)
        {
            value = default;
            if (!ContainsKey(key)) return false;
            var raw = this[key];
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (raw == null || raw is T) value = (T)raw;
            else if (type.IsEnum) value = (T)(raw is string s ? Enum.Parse(type, s, true) : Enum.ToObject(type, raw));
            else value = (T)Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
            return true;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class INavigationParametersExtensions
    {
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters) => ((NavigationParameters)parameters).Mode;
    }

    internal sealed class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }
        public Exception Exception { get; set; }
    }

    internal sealed class PageNavigationService : INavigationService
    {
        static readonly ConditionalWeakTable<Page, PageNavigationService> _services = new ConditionalWeakTable<Page, PageNavigationService>();
        internal static readonly Dictionary<string, Type> Pages = new Dictionary<string, Type>();
        internal static int Navigating; // > 0 while a service pops/pushes, so NavigationPage.Popped is not taken for the back button

        internal Page Page;

        internal static PageNavigationService For(Page page) => _services.GetValue(page, p => new PageNavigationService { Page = p });

        static Application App => Application.Current;
        Page CurrentPage => Page ?? App.MainPage;

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters) => Run(async () =>
        {
            var segments = new Queue<string>(name.Split('/', StringSplitOptions.RemoveEmptyEntries));
            await Process(name.StartsWith("/") ? null : CurrentPage, segments, parameters);
        });

        public Task<INavigationResult> GoBackAsync() => Run(async () =>
        {
            var page = CurrentPage;
            var args = Segment(null, null, NavigationMode.Back);
            var navParent = page as NavigationPage ?? page.Parent as NavigationPage;
            var modal = navParent == null || navParent.CurrentPage == navParent.RootPage && App.MainPage != navParent;
            var stack = modal ? App.MainPage.Navigation.ModalStack : navParent.Navigation.NavigationStack;
            var index = stack.ToList().IndexOf(page);
            var previous = (index < 0 ? stack.Count - 1 : index) - 1;
            var target = PageUtilities.GetOnNavigatedToTargetFromChild(previous >= 0 ? stack[previous] : modal ? App.MainPage : null);
            var popped = modal ? await App.MainPage.Navigation.PopModalAsync() : await navParent.PopAsync();
            if (popped == null) throw new InvalidOperationException("Nothing to go back to from " + page.GetType().Name);
            PageUtilities.OnNavigatedFrom(PageUtilities.GetOnNavigatedToTargetFromChild(popped), args);
            PageUtilities.OnNavigatedTo(target, args);
            PageUtilities.DestroyPage(popped);
        });

        static async Task<INavigationResult> Run(Func<Task> navigation)
        {
            var result = new NavigationResult();
            Navigating++;
            try
            {
                await navigation();
                result.Success = true;
            }
            catch (Exception ex)
            {
                // Prism only puts the exception in the result; this stub also writes it to
                // standard error.
                Console.Error.WriteLine("Prism navigation failed: " + ex);
                result.Exception = ex;
            }
            finally { Navigating--; }
            return result;
        }

        // Prism's ProcessNavigation: the next page is created and its own remaining segments processed before it is shown.
        async Task Process(Page current, Queue<string> segments, INavigationParameters parameters)
        {
            if (segments.Count == 0) return;
            var segment = segments.Dequeue();
            var next = CreatePage(segment);
            await Process(next, segments, parameters);
            if (current == null)
            {
                var old = App.MainPage;
                await Show(CurrentPage, next, segment, parameters, async () =>
                {
                    while (old != null && old.Navigation.ModalStack.Count > 0) await old.Navigation.PopModalAsync();
                    App.MainPage = next;
                });
                if (old != null) PageUtilities.DestroyPage(old);
            }
            else if (current is NavigationPage nav)
                await Show(nav.CurrentPage ?? (Page)nav, next, segment, parameters, () => nav.PushAsync(next));
            else if (current.Parent is NavigationPage parent)
                await Show(current, next, segment, parameters, () => parent.PushAsync(next));
            else
            {
                // The platform pops a modal page on the back button; the page then leaves the tree (Prism hooks Application.ModalPopped).
                next.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(Element.Parent) && next.Parent == null && Navigating == 0)
                        PageUtilities.HandleSystemGoBack(next, PageUtilities.GetCurrentPage(App.MainPage));
                };
                await Show(current, next, segment, parameters, () => App.MainPage.Navigation.PushModalAsync(next));
            }
        }

        static async Task Show(Page from, Page to, string segment, INavigationParameters parameters, Func<Task> action)
        {
            var args = Segment(segment, parameters, NavigationMode.New);
            from = from == null ? null : PageUtilities.GetOnNavigatedToTargetFromChild(from);
            PageUtilities.InvokeViewAndViewModelAction<INavigationAware>(to, a => a.OnNavigatingTo(args));
            await action();
            PageUtilities.OnNavigatedFrom(from, args);
            PageUtilities.OnNavigatedTo(to, args);
        }

        static NavigationParameters Segment(string segment, INavigationParameters parameters, NavigationMode mode)
        {
            var query = segment?.IndexOf('?') >= 0 ? segment.Substring(segment.IndexOf('?')) : null;
            var result = new NavigationParameters(query) { Mode = mode };
            foreach (var p in parameters ?? new NavigationParameters()) result.Add(p.Key, p.Value);
            return result;
        }

        static Page CreatePage(string segment)
        {
            var name = segment.Split('?')[0];
            if (!Pages.TryGetValue(name, out var type)) throw new InvalidOperationException($"No Page has been registered with the name '{name}'.");
            var page = (Page)PrismApplicationBase.Current.ContainerExtension.Resolve(type);
            if (ViewModelLocator.GetAutowireViewModel(page) == null) ViewModelLocator.SetAutowireViewModel(page, true);
            if (page is NavigationPage nav) nav.Popped += (s, e) => { if (Navigating == 0) PageUtilities.HandleSystemGoBack(e.Page, nav.CurrentPage); };
            return page;
        }
    }
}
