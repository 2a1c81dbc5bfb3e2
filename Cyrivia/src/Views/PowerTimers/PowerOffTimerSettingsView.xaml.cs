/*
 * Passes the device ID from this view's settings view model to each child view's view model when
 * the child is added, and calls Unitialize on that view model when the child is removed.
 */
using System.Diagnostics.CodeAnalysis;
using Cyrivia.ViewModels;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyrivia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PowerOffTimerSettingsView : ContentView
    {
        public Page Page { get; set; }
        public PowerOffTimerSettingsView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The casts throw unless this view's BindingContext is a PowerOffTimerSettingsViewModel
        /// and the child's BindingContext implements IInitializationAware.
        /// </summary>
        protected override void OnChildAdded(Xamarin.Forms.Element child)
        {
            base.OnChildAdded(child);
            var viewModel = (PowerOffTimerSettingsViewModel)BindingContext;
            ((IInitializationAware)child.BindingContext).Initialize(viewModel.Device.DeviceId);
        }

        /// <summary>
        /// The child's BindingContext must implement IInitializationAware here too, or the cast
        /// throws.
        /// </summary>
        protected override void OnChildRemoved(Element child)
        {
            base.OnChildRemoved(child);
            var viewModel = (PowerOffTimerSettingsViewModel)BindingContext;
            ((IInitializationAware)child.BindingContext).Unitialize();
        }
    }
}
