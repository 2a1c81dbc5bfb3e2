/*
 * Hosts the Xamarin.Forms app on Android and keeps it in step with the Bluetooth adapter. OnCreate
 * sets the layout resources, initializes the activity, Essentials, Forms and dialog plugins, and
 * builds App with a PlatformInitializer that registers the Android singletons. It then registers a
 * BluetoothReceiver for adapter state and bond changes before loading the app, and unregisters it
 * in OnDestroy. The receiver resolves the shared fan service from the Prism container, pausing it
 * and prompting the user when Bluetooth turns off and resuming it when Bluetooth turns on.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Bluetooth;
using Plugin.Permissions;
using Plugin.CurrentActivity;
using Prism;
using Prism.Ioc;
using Cyrivia.Services.Infrastructure;
using Cyrivia.Droid.Services;
using Android.Widget;
using Cyrivia.Droid.Controls;
using Cyrivia.Services;
using Acr.UserDialogs;

namespace Cyrivia.Droid {
    /// <summary>
    /// Portrait only; SingleTop reuses an existing top instance instead of stacking a new one, and
    /// the declared configuration changes keep rotation or resize from recreating the activity.
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity {
        /// <summary>
        /// One instance is created, registered and later unregistered, so the same object must be
        /// kept for UnregisterReceiver in OnDestroy.
        /// </summary>
        BluetoothReceiver receiver;
        App _app;

        protected override void OnCreate(Bundle savedInstanceState) {
            // Set before base.OnCreate so that the base activity uses these layouts when it builds
            // its toolbar and tabs.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);

            receiver = new BluetoothReceiver();
            // Lets the receiver later reach this activity through
            // CrossCurrentActivity.Current.Activity to start the enable-Bluetooth request.
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            global::Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            UserDialogs.Init(() => this);

            // PlatformInitializer adds the Android services to the container, so IFanService can
            // be resolved once the app exists.
            _app = new App(new PlatformInitializer());

            // Listens for adapter on/off changes and device bond changes.
            IntentFilter filter = new IntentFilter(BluetoothAdapter.ActionStateChanged);
            filter.AddAction(BluetoothDevice.ActionBondStateChanged);
            RegisterReceiver(receiver, filter);

            LoadApplication(_app);
        }
        /// <summary>
        /// Forwards the result to both permission plugins so that their pending requests complete.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults) {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnResume() {
            base.OnResume();
        }

        protected override void OnPause() {
            base.OnPause();
        }

        protected override void OnDestroy() {
            // Matches the registration in OnCreate.
            UnregisterReceiver(receiver);
            base.OnDestroy();
        }
    }

    /// <summary>
    /// Subscribes a no-op handler so that the build keeps a static reference to
    /// TempPickerView.ValueChanged.
    /// </summary>
    internal class LinkerPleaseInclude {
        public void Include(TempPickerView view) {
            view.ValueChanged += (_, __) => { };
        }
    }

    public class BluetoothReceiver : BroadcastReceiver {
        public override void OnReceive(Context context, Intent intent) {
            var action = intent.Action;
            BluetoothDevice device = null;

            switch (action) {
                case BluetoothAdapter.ActionStateChanged:
                    // If the extra is missing, -1 is cast to a value that matches neither case, so
                    // nothing happens.
                    var state = (global::Android.Bluetooth.State)intent.GetIntExtra(BluetoothAdapter.ExtraState, -1);
                    switch (state) {
                        case global::Android.Bluetooth.State.Off:
                            // Resolved from the container on each event; as a registered singleton
                            // it is the same instance the app uses.
                            var service = global::Prism.PrismApplicationBase.Current.Container.Resolve<IFanService>();
                            service?.ApplicationPause();
                            // After pausing, asks the user through the system dialog to turn
                            // Bluetooth back on.
                            var enableBtIntent = new Intent(BluetoothAdapter.ActionRequestEnable);
                            CrossCurrentActivity.Current.Activity.StartActivity(enableBtIntent);
                            break;
                        case global::Android.Bluetooth.State.On:
                            var fanService = global::Prism.PrismApplicationBase.Current.Container.Resolve<IFanService>();
                            fanService?.ApplicationResume();
                            break;
                    }
                    break;
                case BluetoothDevice.ActionBondStateChanged:
                    device = (BluetoothDevice)intent.GetParcelableExtra("android.bluetooth.device.extra.DEVICE");
                    break;
                case BluetoothDevice.ActionPairingRequest:
                    device = (BluetoothDevice)intent.GetParcelableExtra("android.bluetooth.device.extra.DEVICE");
                    // Confirms the pairing directly, so no pairing prompt is needed from the user.
                    device.SetPairingConfirmation(true);
                    break;
            }
        }
    }

    class PlatformInitializer : IPlatformInitializer {
        public void RegisterTypes(IContainerRegistry containerRegistry) {
            // Singletons, so every resolve, including those in BluetoothReceiver, returns one
            // shared FanService.
            containerRegistry.RegisterSingleton<ILocalization, Localization>();
            containerRegistry.RegisterSingleton<IFanService, FanService>();
        }
    }
}
