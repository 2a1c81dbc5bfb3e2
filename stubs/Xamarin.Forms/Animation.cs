// Stand-in for Xamarin.Forms: animations as callbacks over real time, one frame per rate through Device.TickInvoker; no ticker sharing or power-save checks; LayoutTo only sets bounds.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public interface IAnimatable
    {
        void BatchBegin();
        void BatchCommit();
    }

    public class Easing
    {
        readonly Func<double, double> _easingFunc;

        /// <summary>
        /// The constructor and Ease are internal in this stub, so code outside the library cannot
        /// build or apply its own easing curve; Xamarin.Forms makes both public.
        /// </summary>
        internal Easing(Func<double, double> easingFunc) { _easingFunc = easingFunc; }

        internal double Ease(double v) => _easingFunc(v);

        /// <summary>
        /// Linear is internal here, while Xamarin.Forms exposes Easing.Linear publicly together
        /// with many more named curves than CubicInOut.
        /// </summary>
        internal static readonly Easing Linear = new Easing(x => x);
        public static readonly Easing CubicInOut = new Easing(x => x < .5 ? 4 * x * x * x : Math.Pow(2 * x - 2, 3) / 2 + 1);
    }

    public class Animation
    {
        sealed class Child { public double Begin, Finish; public Animation Animation; public bool Done; }

        readonly Action<double> _step;
        readonly double _start, _end;
        readonly Easing _easing;
        readonly Action _finished;
        readonly List<Child> _children = new List<Child>();

        public Animation() { }

        public Animation(Action<double> callback, double start = 0.0, double end = 1.0, Easing easing = null, Action finished = null)
        {
            _step = callback;
            _start = start;
            _end = end;
            _easing = easing;
            _finished = finished;
        }

        public void Add(double beginAt, double finishAt, Animation animation) => _children.Add(new Child { Begin = beginAt, Finish = finishAt, Animation = animation });

        public void Commit(IAnimatable owner, string name, uint rate = 16, uint length = 250, Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
            => AnimationExtensions.Start(owner, name, this, rate, length, easing, finished, repeat);

        // x: overall progress 0..1; children run over their [begin, finish] share of it.
        internal void Step(double x)
        {
            _step?.Invoke(_start + (_end - _start) * (_easing ?? Easing.Linear).Ease(x));
            foreach (var c in _children)
            {
                if (c.Done) continue;
                var v = Math.Max(0, Math.Min(1, (x - c.Begin) / (c.Finish - c.Begin)));
                if (v <= 0) continue;
                c.Done = v >= 1;
                c.Animation.Step(v);
                if (c.Done) c.Animation._finished?.Invoke();
            }
        }

        internal void Finish() => _finished?.Invoke();

        internal void Reset()
        {
            foreach (var c in _children)
            {
                c.Done = false;
                c.Animation.Reset();
            }
        }
    }

    public static class AnimationExtensions
    {
        sealed class Run
        {
            public (IAnimatable, string) Key;
            public Animation Animation;
            public Easing Easing;
            public uint Rate, Length;
            public Action<double, bool> Finished;
            public Func<bool> Repeat;
            public Timer Timer;
            public readonly Stopwatch Clock = Stopwatch.StartNew();
            public bool Stopped;

            public void Arm() => Timer.Change(Math.Max(1, Rate), Timeout.Infinite);

            public void Frame()
            {
                if (Stopped) return;
                double x = Length == 0 ? 1 : Math.Min(1, Clock.Elapsed.TotalMilliseconds / Length);
                Animation.Step((Easing ?? Easing.Linear).Ease(x));
                if (Stopped) return;
                if (x < 1) { Arm(); return; }
                bool again = Repeat?.Invoke() == true;
                if (!again) Stop(this);
                Animation.Finish();
                Finished?.Invoke(1.0, false);
                if (!again || Stopped) return;
                Animation.Reset();
                Clock.Restart();
                Arm();
            }
        }

        static readonly Dictionary<(IAnimatable, string), Run> Running = new Dictionary<(IAnimatable, string), Run>();

        public static bool AnimationIsRunning(this IAnimatable self, string handle)
        {
            lock (Running) return Running.ContainsKey((self, handle));
        }

        public static bool AbortAnimation(this IAnimatable self, string handle)
        {
            Run run;
            lock (Running)
                if (!Running.TryGetValue((self, handle), out run)) return false;
            Stop(run);
            run.Finished?.Invoke(1.0, true);
            return true;
        }

        internal static void Start(IAnimatable owner, string name, Animation animation, uint rate, uint length, Easing easing, Action<double, bool> finished, Func<bool> repeat)
        {
            owner.AbortAnimation(name);
            var run = new Run { Key = (owner, name), Animation = animation, Rate = rate, Length = length, Easing = easing, Finished = finished, Repeat = repeat };
            run.Timer = new Timer(_ => Device.Tick(run.Frame), null, Timeout.Infinite, Timeout.Infinite);
            lock (Running) Running[run.Key] = run;
            run.Arm();
        }

        static void Stop(Run run)
        {
            run.Stopped = true;
            run.Timer.Dispose();
            lock (Running)
                if (Running.TryGetValue(run.Key, out var current) && current == run) Running.Remove(run.Key);
        }
    }

    public static class ViewExtensions
    {
        // Moves the bounds from where they are to the target over the given time; true when cut short.
        public static Task<bool> LayoutTo(this VisualElement view, Rectangle bounds, uint length = 250, Easing easing = null)
        {
            var from = view.Bounds;
            var done = new TaskCompletionSource<bool>();
            double Mix(double a, double b, double f) => a + (b - a) * f;
            new Animation(f => view.SetBounds(new Rectangle(Mix(from.X, bounds.X, f), Mix(from.Y, bounds.Y, f), Mix(from.Width, bounds.Width, f), Mix(from.Height, bounds.Height, f))))
                .Commit(view, nameof(LayoutTo), 16, length, easing, (v, cancelled) => done.TrySetResult(cancelled));
            return done.Task;
        }
    }
}
