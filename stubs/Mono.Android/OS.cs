// Stand-in for Mono.Android (Android.OS): Bundle holds nothing; the main looper is a plain queue pumped by the host (MainLoop).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS {
    public sealed class Bundle : Java.Lang.Object { }

    public enum BuildVersionCodes { Q = 29 }

    public static class Build {
        public static class VERSION {
            /// <summary>
            /// The level is fixed at Q in this stub, while on Android it reports the API level of
            /// the device it runs on.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    public sealed class ParcelUuid : Java.Lang.Object {
        public ParcelUuid(Java.Util.UUID uuid) { Uuid = uuid; }
        internal Java.Util.UUID Uuid { get; }
    }

    internal static class MainLoop {
        static readonly object gate = new object();
        static readonly Queue<(Action action, bool tick)> queue = new Queue<(Action, bool)>();
        static Thread thread;

        static int starts;

        // What an app started earlier awaits comes back to nothing: its process is gone when the host starts the app again.
        sealed class Context : SynchronizationContext {
            readonly int start = starts;
            public override void Post(SendOrPostCallback d, object state) { if (start == starts) MainLoop.Post(() => d(state)); }
            public override void Send(SendOrPostCallback d, object state) {
                if (IsMainThread) { d(state); return; }
                using var done = new ManualResetEventSlim();
                Exception error = null;
                MainLoop.Post(() => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
                if (error != null) throw error;
            }
            public override SynchronizationContext CreateCopy() => this;
        }

        public static bool IsMainThread => Thread.CurrentThread == thread;

        public static void EnsureCurrent() {
            lock (gate) { thread = Thread.CurrentThread; queue.Clear(); starts++; }
            SynchronizationContext.SetSynchronizationContext(new Context());
        }

        public static void Post(Action a) => Enqueue(a, false);
        public static void PostTick(Action a) => Enqueue(a, true);

        static void Enqueue(Action a, bool tick) {
            lock (gate) { queue.Enqueue((a, tick)); Monitor.PulseAll(gate); }
        }

        // Runs one queued action; null when the queue stayed empty for `wait`, else whether it was a tick.
        static bool? RunOne(TimeSpan wait) {
            (Action action, bool tick) item;
            lock (gate) {
                if (queue.Count == 0 && wait > TimeSpan.Zero) Monitor.Wait(gate, wait);
                if (queue.Count == 0) return null;
                item = queue.Dequeue();
            }
            item.action();
            return item.tick;
        }

        public static void Pump(TimeSpan duration) {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < duration) RunOne(Min(duration - clock.Elapsed, TimeSpan.FromMilliseconds(10)));
        }

        public static void PumpUntilIdle(TimeSpan quiet, TimeSpan max) {
            var clock = Stopwatch.StartNew();
            var busy = TimeSpan.Zero;
            while (clock.Elapsed < max && clock.Elapsed - busy < quiet)
                if (RunOne(Min(quiet - (clock.Elapsed - busy), TimeSpan.FromMilliseconds(10))) == false) busy = clock.Elapsed;
        }

        static TimeSpan Min(TimeSpan a, TimeSpan b) => a < b ? a : b;
    }
}
