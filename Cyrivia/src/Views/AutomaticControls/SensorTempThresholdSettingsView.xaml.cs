/*
 * Adding a child initializes its IInitializationAware binding context with the device ID from this
 * view's SensorTempThresholdSettingsViewModel; removing a child calls Unitialize on that context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Cyrivia.ViewModels;

namespace Cyrivia.Views
{
    public partial class SensorTempThresholdSettingsView : ContentView
    {
        public Page Page { get; set; }

        public SensorTempThresholdSettingsView()
        {
            InitializeComponent();
        }        

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);

            var vm = (SensorTempThresholdSettingsViewModel)BindingContext;
            // The cast throws InvalidCastException if a child's context lacks
            // IInitializationAware, and a null context gives a NullReferenceException on the next
            // call.
            var deviceVm = (IInitializationAware)child.BindingContext;
            deviceVm.Initialize(vm.Device.DeviceId);
        }

        protected override void OnChildRemoved(Element child)
        {
            base.OnChildRemoved(child);
            
            var vm = (SensorTempThresholdSettingsViewModel)BindingContext;
            var deviceVm = (IInitializationAware)child.BindingContext;
            deviceVm.Unitialize();
        }
    }
}
