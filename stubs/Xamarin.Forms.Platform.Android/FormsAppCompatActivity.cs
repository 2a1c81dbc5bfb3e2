// Stand-in for Xamarin.Forms.Platform.Android (FormsAppCompatActivity, Forms.Init): no window, toolbar, tabs, themes or configuration changes; hosts the Forms app on the text screen.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms {
    public static class Forms {
        public static void Init(Activity activity, Bundle bundle) => Host.Setup(activity);
    }
}

namespace Xamarin.Forms.Platform.Android {
    public class FormsAppCompatActivity : Activity {
        Application application;
        bool started, asleep;

        internal bool Asleep => asleep;

        /// <summary>
        /// This value and ToolbarResource are stored but never read in this stub, while
        /// Xamarin.Forms inflates these layouts for its tabs and toolbar.
        /// </summary>
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        public void LoadApplication(Application application) {
            Host.Setup(this);
            this.application = application;
            Host.Activity = this;
        }

        protected override void OnStart() {
            base.OnStart();
            if (started) return;
            started = true;
            application?.SendStart();
        }

        protected override void OnResume() {
            base.OnResume();
            if (!asleep) return;
            asleep = false;
            application?.SendResume();
        }

        protected override void OnPause() {
            base.OnPause();
            Sleep();
        }

        protected override void OnStop() {
            base.OnStop();
            Sleep();
        }

        void Sleep() {
            if (!started || asleep) return;
            asleep = true;
            application?.SendSleep();
        }

        internal void OnBackPressed() {
            var main = application?.MainPage;
            var modal = main?.Navigation.ModalStack.LastOrDefault();
            if (modal != null) {
                if (!modal.SendBackButtonPressed()) main.Navigation.PopModalAsync();
            } else if (main == null || !main.SendBackButtonPressed()) {
                TextScreen.Log("[android] back leaves the app: it goes to the background");
                var instrumentation = new Instrumentation();
                instrumentation.CallActivityOnPause(this);
                instrumentation.CallActivityOnStop(this);
            }
        }
    }

    internal static class Host {
        internal static FormsAppCompatActivity Activity;
        internal static global::Android.Content.Context Context;

        internal static void Setup(Activity activity) {
            if (Context != activity) {
                // A new start (e.g. the next test in the same process): nothing of the last one stays on the screen.
                TextScreen.Clear();
                NativeTree.Clear();
                DialogQueue.Open.Clear();
                foreach (var dialog in Acr.UserDialogs.OpenDialogs.Current) dialog.Dispose();
            }
            Context = activity;
            Device.Invoker = global::Android.OS.MainLoop.Post;
            Device.TickInvoker = global::Android.OS.MainLoop.PostTick;
            Device.UriOpener = uri => TextScreen.Log("[open] " + uri);
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Append(activity.GetType().Assembly).Distinct())
                Register(assembly);
        }

        static void Register(Assembly assembly) {
            if (assembly.IsDynamic) return;
            var attributes = assembly.GetCustomAttributesData();
            var group = attributes.FirstOrDefault(a => a.AttributeType == typeof(ResolutionGroupNameAttribute))?.ConstructorArguments[0].Value as string;
            foreach (var a in attributes) {
                var args = a.ConstructorArguments;
                if (a.AttributeType == typeof(ExportRendererAttribute)) Registrar.Renderers[(Type)args[0].Value] = (Type)args[1].Value;
                else if (a.AttributeType == typeof(ExportEffectAttribute)) Registrar.Effects[group + "." + (string)args[1].Value] = (Type)args[0].Value;
            }
        }
    }
}
