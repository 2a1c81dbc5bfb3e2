/*
 * Sets up the Prism application by registering the settings, app-settings and device services as
 * singletons and binding each page to its view model for navigation. At startup it picks the first
 * page from the saved device count. It then passes the start, sleep and resume lifecycle events to
 * the fan service, which it resolves from the container each time rather than keeping a reference.
 */
namespace Cyrivia
{
    using Prism;
    using Prism.Ioc;
    using Cyrivia.Services;
    using Cyrivia.Services.Infrastructure;
    using Prism.Unity;
    using Prism.Common;
    using Xamarin.Forms;
    using Cyrivia.Utility;
    using System.Threading.Tasks;
    using Cyrivia.Services.Impl;
    using Cyrivia.Services.Infrastructure.Impl;
    using Cyrivia.ViewModels;
    using Cyrivia.Views;

    public partial class App : PrismApplication
    {
        IContainerRegistry _containerRegistry;
        /// <summary>
        /// Chains to the other constructor with a null platform initializer.
        /// </summary>
        public App() : this(null) { }

        public App(IPlatformInitializer platformInitializer) : base(platformInitializer) { }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<ISettingsService, SettingsService>();
            containerRegistry.RegisterSingleton<IAppSettingsService, AppSettingsService>();
            containerRegistry.RegisterSingleton<IDeviceService, DeviceService>();

            containerRegistry.RegisterForNavigation<MasterNavigationPage>();
            containerRegistry.RegisterForNavigation<PairingPage, PairingPageViewModel>();
            containerRegistry.RegisterForNavigation<PairingSaveDevicePage, PairingSaveDevicePageViewModel>();
            containerRegistry.RegisterForNavigation<HomePage, HomePageViewModel>();
            containerRegistry.RegisterForNavigation<PreferencesPage, PreferencesPageViewModel>();
            containerRegistry.RegisterForNavigation<AboutPage, AboutPageViewModel>();
            containerRegistry.RegisterForNavigation<PowerTimerSettingsPage, PowerTimerSettingsPageViewModel>();
            containerRegistry.RegisterForNavigation<AutomaticControlsSettingsPage, AutomaticControlsSettingsPageViewModel>();
            containerRegistry.RegisterForNavigation<ConnectedSensorsPage, ConnectedSensorsPageViewModel>();
            containerRegistry.RegisterForNavigation<SelectSensorPage, SelectSensorPageViewModel>();
        }

        protected override void OnInitialized()
        {
            // Localization is initialized before InitializeComponent loads the XAML.
            Container.Resolve<ILocalization>().Initialize();
            InitializeComponent();
        }

        protected override async void OnStart()
        {
            base.OnStart();
            // The fan service is resumed only after the start page navigation completes.
            await NavigateToStartPageAsync();
            Container.Resolve<IFanService>()?.ApplicationResume();
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            // The null-conditional call skips the pause if the container returns null for the fan
            // service.
            Container.Resolve<IFanService>()?.ApplicationPause();
        }

        protected override void OnResume()
        {
            base.OnResume();
            Container.Resolve<IFanService>()?.ApplicationResume();
        }

        private Task NavigateToStartPageAsync()
        {
            // For example, one saved device makes Count 1, so the app goes to Home, while zero
            // devices send it to Pairing. Unlike the lifecycle handlers, this line has no null
            // check on the resolved service.
            if (Container.Resolve<IFanService>().Devices.Count > 0)
            {
                return NavigationService.NavigateAsync(NavServiceKeys.Home);
            }
            else
            {
                return NavigationService.NavigateAsync(NavServiceKeys.Pairing);
            }
        }
    }
}
