// Stand-in for Prism.Forms (Prism, Prism.Ioc): no modules, no dependency-service hookup, no IApplicationProvider/IDeviceService registrations.
using System;
using Prism.AppModel;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplicationBase : Application
    {
        internal readonly IContainerExtension ContainerExtension;

        protected PrismApplicationBase(IPlatformInitializer platformInitializer)
        {
            ContainerExtension = CreateContainerExtension();
            ContainerExtension.RegisterInstance(typeof(IContainerProvider), ContainerExtension);
            ContainerExtension.RegisterInstance(typeof(IContainerRegistry), ContainerExtension);
            ContainerExtension.RegisterSingleton(typeof(IEventAggregator), typeof(EventAggregator));
            ContainerExtension.RegisterSingleton(typeof(IPageDialogService), typeof(PageDialogService));
            ContainerExtension.Register(typeof(INavigationService), typeof(PageNavigationService));
            platformInitializer?.RegisterTypes(ContainerExtension);
            RegisterTypes(ContainerExtension);
            NavigationService = new PageNavigationService();
            OnInitialized();
        }

        public new static PrismApplicationBase Current => (PrismApplicationBase)Application.Current;

        public IContainerProvider Container => ContainerExtension;

        protected INavigationService NavigationService { get; set; }

        internal abstract IContainerExtension CreateContainerExtension();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        protected override void OnSleep() => Lifecycle(a => a.OnSleep());

        protected override void OnResume() => Lifecycle(a => a.OnResume());

        void Lifecycle(Action<IApplicationLifecycleAware> action)
        {
            if (MainPage != null) PageUtilities.InvokeViewAndViewModelAction(PageUtilities.GetCurrentPage(MainPage), action);
        }
    }
}

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);
    }

    public interface IContainerRegistry
    {
        void Register(Type from, Type to);
        void RegisterSingleton(Type from, Type to);
        void RegisterInstance(Type type, object instance);
    }

    internal interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
        object Resolve(Type type, Type overrideType, object overrideValue);
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
    }

    public static class IContainerRegistryExtensions
    {
        public static void RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        /// <summary>
        /// The registry argument is ignored in this stub: the page goes only into a static table,
        /// whereas Prism also registers it with the container under that name.
        /// </summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null) where TView : Page =>
            PageNavigationService.Pages[name ?? typeof(TView).Name] = typeof(TView);

        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null) where TView : Page
        {
            registry.RegisterForNavigation<TView>(name);
            ViewModelLocator.Registered[typeof(TView)] = typeof(TViewModel);
        }
    }
}
