// Stand-in for Acr.UserDialogs: only Loading and Progress dialogs, shown on the text screen and logged to the console; no alerts, toasts, prompts, cancel buttons or masks.
using System;
using System.Collections.Generic;
using Android.App;

namespace Acr.UserDialogs
{
    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
        int PercentComplete { get; set; }
    }

    public interface IUserDialogs
    {
        IProgressDialog Loading(string title = null);
        IProgressDialog Progress(string title = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; private set; }
        /// <summary>
        /// The factory is ignored in this stub; Acr.UserDialogs uses it to find the current
        /// activity that its dialogs are shown on.
        /// </summary>
        public static void Init(Func<Activity> topActivityFactory) => Instance = new UserDialogsImpl();
    }

    internal sealed class UserDialogsImpl : IUserDialogs
    {
        public IProgressDialog Loading(string title = null) => new ProgressDialog(title, false);
        public IProgressDialog Progress(string title = null) => new ProgressDialog(title, true);
    }

    internal sealed class ProgressDialog : IProgressDialog
    {
        internal readonly bool IsDeterministic;
        int percent, printed;

        public ProgressDialog(string title, bool deterministic)
        {
            Title = title;
            IsDeterministic = deterministic;
            OpenDialogs.Add(this);
            Console.Out.WriteLine(deterministic ? $"[progress] {title} 0%" : $"[loading] {title}");
        }

        public string Title { get; set; }

        public int PercentComplete
        {
            get => percent;
            set
            {
                percent = value;
                if (Math.Abs(value - printed) < 10 && (value != 100 || printed == 100)) return;
                printed = value;
                Console.Out.WriteLine($"[progress] {Title} {value}%");
            }
        }

        /// <summary>
        /// Dispose here only removes the dialog from the open list and prints nothing, whereas
        /// Acr.UserDialogs hides the dialog on screen.
        /// </summary>
        public void Dispose() => OpenDialogs.Remove(this);
    }

    internal static class OpenDialogs
    {
        static readonly List<IProgressDialog> open = new List<IProgressDialog>();
        public static IReadOnlyList<IProgressDialog> Current { get { lock (open) return open.ToArray(); } }
        internal static void Add(IProgressDialog d) { lock (open) open.Add(d); }
        internal static void Remove(IProgressDialog d) { lock (open) open.Remove(d); }
    }
}
