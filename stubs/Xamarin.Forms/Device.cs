// Stand-in for Xamarin.Forms: Device (main-thread invoker, timers, OpenUri set by the platform) and MessagingCenter; no idioms, flow direction or named sizes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Xamarin.Forms
{
    /// <summary>
    /// Main-thread calls, timer ticks and OpenUri go through delegates the host sets; when they are
    /// unset, actions run inline on the caller and OpenUri does nothing, and RuntimePlatform is
    /// fixed to Android, while Xamarin.Forms reports the real platform.
    /// </summary>
    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";

        internal static Action<Action> Invoker, TickInvoker;
        internal static Action<Uri> UriOpener;

        public static string RuntimePlatform => Android;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (Invoker != null) Invoker(action);
            else action();
        }

        internal static void Tick(Action action)
        {
            var invoke = TickInvoker ?? Invoker;
            if (invoke != null) invoke(action);
            else action();
        }

        public static void OpenUri(Uri uri) => UriOpener?.Invoke(uri);

        // Each tick runs on the main thread; the next one is armed only after the callback returned true.
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Tick(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else timer.Dispose();
            }), null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }
    }

    public interface IMessagingCenter
    {
        void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class;
        void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class;
        void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class;
    }

    public class MessagingCenter : IMessagingCenter
    {
        /// <summary>
        /// Subscribers are held by strong reference here; Xamarin.Forms holds them weakly.
        /// </summary>
        readonly List<(string Key, object Subscriber, Action<object, object> Callback)> _subscriptions = new List<(string, object, Action<object, object>)>();

        public static IMessagingCenter Instance { get; } = new MessagingCenter();

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class =>
            Instance.Subscribe(subscriber, message, callback, source);

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class => Instance.Unsubscribe<TSender, TArgs>(subscriber, message);

        static string Key<TSender, TArgs>(string message) => message + "|" + typeof(TSender).FullName + "|" + typeof(TArgs).FullName;

        void IMessagingCenter.Send<TSender, TArgs>(TSender sender, string message, TArgs args)
        {
            List<Action<object, object>> callbacks;
            lock (_subscriptions) callbacks = _subscriptions.Where(s => s.Key == Key<TSender, TArgs>(message)).Select(s => s.Callback).ToList();
            foreach (var c in callbacks) c(sender, args);
        }

        void IMessagingCenter.Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source)
        {
            lock (_subscriptions)
                _subscriptions.Add((Key<TSender, TArgs>(message), subscriber, (s, a) => { if (source == null || ReferenceEquals(s, source)) callback((TSender)s, (TArgs)a); }));
        }

        void IMessagingCenter.Unsubscribe<TSender, TArgs>(object subscriber, string message)
        {
            lock (_subscriptions) _subscriptions.RemoveAll(s => s.Key == Key<TSender, TArgs>(message) && s.Subscriber == subscriber);
        }
    }
}
