/*
 * Connects the device-aware base to page navigation and the app lifecycle. Arriving on a page or
 * resuming the app initializes with a device id, while leaving the page or the app going to sleep
 * uninitializes. As a result, device-change subscriptions exist only while the page is shown and
 * the app is awake.
 */
using Prism.AppModel;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;

namespace Cyrivia.ViewModels
{
    public abstract class PageDeviceAwareViewModel : DeviceAwareViewModel, INavigatedAware, IApplicationLifecycleAware
    {
        public PageDeviceAwareViewModel(Services.IFanService fanService, IEventAggregator eventAggregator) : base(fanService, eventAggregator)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
            switch (parameters.GetNavigationMode())
            {
                case NavigationMode.New:
                    // A newly opened page takes its device from the deviceId parameter. On Back,
                    // the id already held is reused and the device is fetched again.
                    Initialize(parameters["deviceId"]);
                    break;

                case NavigationMode.Back:
                    Initialize(Device.DeviceId);
                    break;
            }
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
            Unitialize();
        }

        void IApplicationLifecycleAware.OnResume()
        {
            // OnResume can arrive before any navigation has set Device, and then nothing is done.
            if (Device == null)
                return;

            Initialize(Device.DeviceId);
        }

        void IApplicationLifecycleAware.OnSleep()
        {
            Unitialize();
        }
    }
}
