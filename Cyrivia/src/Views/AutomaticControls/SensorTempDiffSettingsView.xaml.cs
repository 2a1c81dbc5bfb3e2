/*
 * Ties each child view's lifetime to the device shown here: when a child is added, its binding
 * context is initialized with the device id from this view's view model, and when it is removed,
 * that context is uninitialized.
 */
using Cyrivia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyrivia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorTempDiffSettingsView : ContentView
    {
        public Page Page { get; set; }

        public SensorTempDiffSettingsView()
        {
            InitializeComponent();
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            // Both casts throw if the contexts have the wrong type; a null context fails on the
            // member access that follows.
            var viewContext = (SensorTempDiffSettingsViewModel)BindingContext;
            var initializationAwareness = (IInitializationAware)child.BindingContext;
            initializationAwareness.Initialize(viewContext.Device.DeviceId);
        }

        protected override void OnChildRemoved(Element child)
        {
            base.OnChildRemoved(child);
            var viewContext = (SensorTempDiffSettingsViewModel)BindingContext;
            var initializationAwareness = (IInitializationAware)child.BindingContext;
            // Pairs with the Initialize call in OnChildAdded.
            initializationAwareness.Unitialize();
        }        
    }
}
