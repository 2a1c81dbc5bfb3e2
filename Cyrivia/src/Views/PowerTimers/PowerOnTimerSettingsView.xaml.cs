/*
 * Ties each child view's view model to this view's device: children are initialized with the
 * device id when added and uninitialized when removed.
 */
using Prism.Mvvm;
using Cyrivia.ViewModels;
using Xamarin.Forms;

namespace Cyrivia.Views
{
    public partial class PowerOnTimerSettingsView : ContentView
    {
        public Page Page { get; set; }

        public PowerOnTimerSettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Children whose BindingContext is null are skipped by the null-conditional call; this
        /// view's BindingContext must already hold the settings view model.
        /// </summary>
        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);

            //Экземпляр вью модели страницы
            var parentViewContext = (PowerOnTimerSettingsViewModel)BindingContext;
            ((IInitializationAware)child.BindingContext)?.Initialize(parentViewContext.Device.DeviceId);


        }

        protected override void OnChildRemoved(Element child)
        {
            base.OnChildRemoved(child);

            //Экземпляр вью модели страницы
            var parentViewContext = (PowerOnTimerSettingsViewModel)BindingContext;
            ((IInitializationAware)child.BindingContext)?.Unitialize();
        }
    }
}
