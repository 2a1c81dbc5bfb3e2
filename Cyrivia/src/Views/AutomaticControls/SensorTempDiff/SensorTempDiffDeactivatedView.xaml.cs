/*
 * A XAML-backed grid that stays subscribed to property changes of its binding context whenever
 * that context is a SensorTempDiffActivatedViewModel.
 */
namespace Cyrivia.Views {
    using Cyrivia.Common;
    using Cyrivia.ViewModels;
    using Cyrivia.Properties;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class SensorTempDiffDeactivatedView : Grid {
        private SensorTempDiffActivatedViewModel _vm;

        public SensorTempDiffDeactivatedView() {
            this.InitializeComponent();
        }

        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();

            // Detaching from the previous view model first stops it from still calling the handler
            // after the context is replaced.
            if (_vm != null) {
                _vm.PropertyChanged -= Vm_PropertyChanged;
            }
            // A null context, or one of another type, leaves _vm null with nothing subscribed.
            _vm = this.BindingContext as SensorTempDiffActivatedViewModel;
            if (_vm != null) {
                _vm.PropertyChanged += Vm_PropertyChanged;
            }
        }

        private void Vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
        }
    }
}
