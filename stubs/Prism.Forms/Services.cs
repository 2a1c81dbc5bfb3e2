// Stand-in for Prism.Forms (Prism.Services, Prism.AppModel, Prism.Common, Prism.Logging): no IDeviceService, IDependencyService, IPageAware or loggers.
using System;
using System.Linq;
using System.Threading.Tasks;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);
        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons);
    }

    internal sealed class PageDialogService : IPageDialogService
    {
        static Page Top => Prism.Common.PageUtilities.GetCurrentPage(Application.Current.MainPage);

        public Task DisplayAlertAsync(string title, string message, string cancelButton) => Top.DisplayAlert(title, message, cancelButton);

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton) =>
            Top.DisplayAlert(title, message, acceptButton, cancelButton);

        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons) =>
            Top.DisplayActionSheet(title, cancelButton, destroyButton, otherButtons);
    }
}

namespace Prism.AppModel
{
    public interface IApplicationLifecycleAware
    {
        void OnResume();
        void OnSleep();
    }
}

namespace Prism.Logging
{
    public enum Category { }

    public enum Priority { }

    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }
}

namespace Prism.Common
{
    public static class PageUtilities
    {
        public static Page GetCurrentPage(Page mainPage) =>
            GetOnNavigatedToTargetFromChild(mainPage.Navigation.ModalStack.LastOrDefault() ?? mainPage);

        /// <summary>
        /// Only NavigationPage is followed in this stub, while Prism also goes into the current
        /// child of tabbed, carousel and master-detail pages.
        /// </summary>
        internal static Page GetOnNavigatedToTargetFromChild(Page target) =>
            target is NavigationPage nav && nav.CurrentPage != null ? GetOnNavigatedToTargetFromChild(nav.CurrentPage) : target;

        // The page, its BindingContext, and (for a page) its partial views and their BindingContexts.
        internal static void InvokeViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            if (view is T v) action(v);
            if (view is BindableObject b && b.BindingContext is T vm) action(vm);
            if (view is Page page)
                foreach (var partial in ViewModelLocator.GetPartialViews(page).ToList())
                    InvokeViewAndViewModelAction(partial, action);
        }

        internal static void OnNavigatedFrom(object page, INavigationParameters parameters) =>
            InvokeViewAndViewModelAction<INavigatedAware>(page, a => a.OnNavigatedFrom(parameters));

        internal static void OnNavigatedTo(object page, INavigationParameters parameters) =>
            InvokeViewAndViewModelAction<INavigatedAware>(page, a => a.OnNavigatedTo(parameters));

        // Back button or platform pop: Prism's HandleSystemGoBack.
        internal static void HandleSystemGoBack(Page previousPage, Page currentPage)
        {
            var parameters = new NavigationParameters { Mode = NavigationMode.Back };
            OnNavigatedFrom(previousPage, parameters);
            OnNavigatedTo(GetOnNavigatedToTargetFromChild(currentPage), parameters);
            DestroyPage(previousPage);
        }

        /// <summary>
        /// In this stub a page is destroyed only by clearing its BindingContext, deepest navigation
        /// child first, while Prism also calls Destroy on IDestructible pages and view models and
        /// destroys the children of tabbed and master-detail pages.
        /// </summary>
        internal static void DestroyPage(Page page)
        {
            if (page is NavigationPage nav)
                foreach (var child in nav.Navigation.NavigationStack.Reverse().ToList()) DestroyPage(child);
            page.BindingContext = null;
        }
    }
}
