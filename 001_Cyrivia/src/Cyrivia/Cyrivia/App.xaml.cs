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

    public partial class App : PrismApplication
    {
        IContainerRegistry _containerRegistry;
        public App() : this(null) { }

        public App(IPlatformInitializer platformInitializer) : base(platformInitializer) { }

        protected override void OnInitialized()
        {
            Container.Resolve<ILocalization>().Initialize();
            InitializeComponent();
        }

        protected override async void OnStart()
        {
            base.OnStart();
            await NavigateToStartPageAsync();
            Container.Resolve<IFanService>()?.ApplicationResume();
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            Container.Resolve<IFanService>()?.ApplicationPause();
        }

        protected override void OnResume()
        {
            base.OnResume();
            Container.Resolve<IFanService>()?.ApplicationResume();
        }

        private Task NavigateToStartPageAsync()
        {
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
