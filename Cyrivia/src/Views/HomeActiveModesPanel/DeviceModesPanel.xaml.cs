/*
 * Keeps the child views in _panelFanModes in step with the active modes of the bound fan device,
 * one view per active mode. Setting Device, navigating to the panel or resuming the app runs a
 * reconciliation pass that adds views for newly active modes and removes views for inactive ones.
 * Navigating away or sleeping tears every view down. Each child's BindingContext is cast to
 * IInitializationAware: it is initialized with the device id when the view is created and
 * uninitialized before the view leaves the panel.
 */
using Prism.AppModel;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Linq;
using Cyrivia.HomeActiveModes.Views;
using Cyrivia.Models;
using Cyrivia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyrivia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceModesPanel : ContentView, IApplicationLifecycleAware, INavigatedAware
    {
        private FanDevice _device;

        public FanDevice Device 
        {
            get => _device;
            set
            {
                var oldDevice = _device;
                _device = value;
                // Every assignment, even of the same device, triggers a full reconciliation pass.
                OnDevicePropertyChanged(oldDevice, _device);
            }
        }
        
        public DeviceModesPanel() 
        {
            InitializeComponent();
        }

        void INavigatedAware.OnNavigatedTo(INavigationParameters parameters) 
        {
            AddOrRemoveActiveModeViews();
        }
        
        void INavigatedAware.OnNavigatedFrom(INavigationParameters parameters) 
        {
            RemoveActiveModeViews();
        }

        void IApplicationLifecycleAware.OnResume() 
        {
            AddOrRemoveActiveModeViews();
        }
        
        void IApplicationLifecycleAware.OnSleep() 
        {
            RemoveActiveModeViews();
        }

        private void OnDevicePropertyChanged(FanDevice oldDevice, FanDevice newDevice) 
        {
            AddOrRemoveActiveModeViews();
        }
     
        private void AddOrRemoveActiveModeViews() 
        {
            // With no device or no active modes, all mode views are torn down at once; returning
            // here also keeps the per-mode step below from reading a null Device.
            if (Device == null || Device.ActiveModes.Count == 0) 
            {
                RemoveActiveModeViews();
                return;
            }
            
            // Each DeviceMode value maps to one view type, and any value without a case throws, so
            // a new enum member needs a matching case here.
            foreach (var mode in Enum.GetValues(typeof(DeviceMode))) 
            {
                switch (mode) 
                {
                    case DeviceMode.ScheduledStart:
                        AddOrRemoveActiveModeView<PowerOnTimerView>((DeviceMode) mode);
                        break;
                    case DeviceMode.ScheduledStop:
                        AddOrRemoveActiveModeView<PowerOffTimerView>((DeviceMode) mode);
                        break;
                    case DeviceMode.TemperatureDifferential:
                        AddOrRemoveActiveModeView<HomeActiveModes.Views.TempDiffView>((DeviceMode) mode);
                        break;
                    case DeviceMode.Thermostat:
                        AddOrRemoveActiveModeView<TempThresholdView>((DeviceMode) mode);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(mode));
                }
            }
        }

        private void AddOrRemoveActiveModeView<TView>(DeviceMode deviceMode) where TView : View, new()
        {
            // At most one view of each type is added to the panel, so the first match stands for
            // the mode.
            var activeModeView = _panelFanModes.Children.OfType<TView>().FirstOrDefault();

            // Example: if ScheduledStart is active and no PowerOnTimerView exists, one is created;
            // once ScheduledStart is inactive, that view is uninitialized and removed.
            if (Device.HasActiveMode(deviceMode))
            {
                if (activeModeView == null)
                    CreateAndAddActiveModeView<TView>();
            }
            else if (activeModeView != null)
            {
                ((IInitializationAware) activeModeView.BindingContext).Unitialize();
                _panelFanModes.Children.Remove(activeModeView);
            }
        }

        private void RemoveActiveModeViews()
        {
            if (_panelFanModes.Children.Count == 0)
                return;
            
            // All children are uninitialized first and the panel is cleared once afterwards,
            // because removing children inside this loop would change the collection being
            // enumerated.
            foreach (var child in _panelFanModes.Children)
            {
                ((IInitializationAware) child.BindingContext).Unitialize();
            }
            _panelFanModes.Children.Clear();
        }

        private void CreateAndAddActiveModeView<TView>() where TView : View, new()
        {
            var activeModeView = new TView();
            // Autowiring assigns the view model as BindingContext, with the current page as
            // parent, so the cast on the next line has a context to work on.
            ViewModelLocator.SetAutowirePartialView(activeModeView, PageUtilities.GetCurrentPage(Application.Current.MainPage));
            ((IInitializationAware) activeModeView.BindingContext).Initialize(Device.DeviceId);
            _panelFanModes.Children.Add(activeModeView);
        }
    }
}
