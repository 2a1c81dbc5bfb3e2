/*
 * Bindable view model with no state or commands of its own.
 */
using Prism.Mvvm;

namespace Cyrivia.ViewModels
{
    public class PowerTimerSettingsPageViewModel : BindableBase
    {
        public PowerTimerSettingsPageViewModel()
        {
        }
    }
}
