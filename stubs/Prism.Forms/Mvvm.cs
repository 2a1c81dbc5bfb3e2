// Stand-in for Prism.Core/Prism.Forms (Prism.Mvvm): no ViewModelLocationProvider customisation hooks, no ErrorsContainer.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) => OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
    }

    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty = BindableProperty.CreateAttached(
            "AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null, BindingMode.OneWay, null,
            (b, o, n) => { if ((bool?)n == true) Autowire(b); });

        public static readonly BindableProperty AutowirePartialViewProperty = BindableProperty.CreateAttached(
            "AutowirePartialView", typeof(Page), typeof(ViewModelLocator), null, BindingMode.OneWay, null, OnAutowirePartialViewChanged);

        internal static readonly Dictionary<Type, Type> Registered = new Dictionary<Type, Type>();
        static readonly ConditionalWeakTable<Page, List<BindableObject>> _partials = new ConditionalWeakTable<Page, List<BindableObject>>();

        internal static bool? GetAutowireViewModel(BindableObject bindable) => (bool?)bindable.GetValue(AutowireViewModelProperty);
        internal static void SetAutowireViewModel(BindableObject bindable, bool? value) => bindable.SetValue(AutowireViewModelProperty, value);
        internal static Page GetAutowirePartialView(BindableObject bindable) => (Page)bindable.GetValue(AutowirePartialViewProperty);
        public static void SetAutowirePartialView(BindableObject bindable, Page value) => bindable.SetValue(AutowirePartialViewProperty, value);

        internal static List<BindableObject> GetPartialViews(Page page) => _partials.GetOrCreateValue(page);

        static void OnAutowirePartialViewChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue is Page oldPage) GetPartialViews(oldPage).Remove(bindable);
            if (!(newValue is Page page)) return;
            if (!GetPartialViews(page).Contains(bindable)) GetPartialViews(page).Add(bindable);
            if (GetAutowireViewModel(bindable) == null) SetAutowireViewModel(bindable, true);
        }

        internal static Type GetViewModelType(Type viewType)
        {
            if (Registered.TryGetValue(viewType, out var vm)) return vm;
            var name = viewType.FullName.Replace(".Views.", ".ViewModels.");
            return viewType.Assembly.GetType(name + (name.EndsWith("View") ? "Model" : "ViewModel"));
        }

        static void Autowire(BindableObject view)
        {
            var type = GetViewModelType(view.GetType());
            if (type == null) return;
            var page = view as Page ?? GetAutowirePartialView(view);
            var container = PrismApplicationBase.Current.ContainerExtension;
            view.BindingContext = page == null ? container.Resolve(type)
                : container.Resolve(type, typeof(INavigationService), PageNavigationService.For(page));
        }
    }
}
