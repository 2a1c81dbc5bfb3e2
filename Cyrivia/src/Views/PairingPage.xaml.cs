/*
 * Shows a pairing image and, once the bound view model's IsConnected turns true, waits two seconds
 * and then runs its SelectDeviceCommand. Listening starts when the binding context becomes a
 * PairingPageViewModel. Leaving the page stops listening and cancels any pending delay, so the
 * command does not run afterwards.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Prism.Navigation;
using Cyrivia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyrivia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PairingPage : ContentPage, INavigatedAware
    {
		/// <summary>
		/// Holds the pending delay's source and is cleared once the delay completes.
		/// </summary>
		CancellationTokenSource _cts;

		PairingPageViewModel ViewModel => (PairingPageViewModel)BindingContext;

		public PairingPage()
		{
			InitializeComponent();
			if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Version.Major < 11)
            {
				Padding = new Thickness(Padding.Left, Padding.Top + 20, Padding.Right, Padding.Bottom);
            }
		}

		public void OnNavigatedTo(INavigationParameters parameters) { }

		public void OnNavigatedFrom(INavigationParameters parameters)
		{
			ListenToPairingEvents(false);
			_cts?.Cancel();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			if (BindingContext is PairingPageViewModel)
			{
				ListenToPairingEvents(true);
				UpdatePairingStateImage();
			}
		}

		void ListenToPairingEvents(bool listen)
		{
			var vm = (PairingPageViewModel)BindingContext;
			if (listen)
				vm.PropertyChanged += OnViewModelPropertyChanged;
			else
				vm.PropertyChanged -= OnViewModelPropertyChanged;
		}

		void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a change to true acts, and a change back to false is ignored.
			if (e.PropertyName == nameof(ViewModel.IsConnected) && ViewModel.IsConnected)
				OnConnected();
		}

		void OnConnected()
		{
			// Unsubscribing first keeps a repeated IsConnected change from starting a second
			// delayed navigation.
			ListenToPairingEvents(false);
			UpdatePairingStateImage();
			StartNavigatingToSaveDevice();
		}

		void UpdatePairingStateImage()
		{
			_imgDeviceState.Source = ImageSource.FromFile(ViewModel.IsConnected ? "pairingDeviceFound" : "pairingNoDevice");
		}

		async void StartNavigatingToSaveDevice()
		{
			_cts = new CancellationTokenSource();
			try
			{
				await Task.Delay(TimeSpan.FromSeconds(2), _cts.Token);
				// Cleared before executing, so a later OnNavigatedFrom has nothing to cancel.
				_cts = null;
				ViewModel.SelectDeviceCommand.Execute(null);
			}
			catch (OperationCanceledException)
			{ }
		}
    }
}
