// Stand-in for Prism.Forms (Prism.Navigation.Xaml): only {GoBack} without parameters; no NavigateTo extension or Navigation attached properties.
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Prism.Navigation.Xaml
{
    public class GoBackExtension : IMarkupExtension<ICommand>, ICommand
    {
        Element _target;
        bool _navigating;

        public event EventHandler CanExecuteChanged;

        public ICommand ProvideValue(IServiceProvider serviceProvider)
        {
            _target = (serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget)?.TargetObject as Element;
            return this;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);

        public bool CanExecute(object parameter) => !_navigating;

        /// <summary>
        /// The parameter is ignored here, while Prism turns it into navigation parameters that it
        /// passes to GoBackAsync.
        /// </summary>
        public async void Execute(object parameter)
        {
            Element e = _target;
            while (e != null && !(e is Page)) e = e.Parent;
            _navigating = true;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            try { await PageNavigationService.For((Page)e).GoBackAsync(); }
            finally
            {
                _navigating = false;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
