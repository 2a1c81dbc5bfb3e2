// Stand-in for Xamarin.Forms.Platform.Android (the screen and the touch input): the top page as text lines and touches as text commands; no pixels, layout or hit testing (a touch goes to the first visible element with that name or text).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Acr.UserDialogs;
using Android.App;
using Android.Bluetooth;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Xamarin.Forms.Platform.Android {
    public static class TextScreen {
        static readonly List<string> lines = new List<string>();
        static bool captured;

        public static string Execute(string command) {
            command = command.Trim();
            if (command == "quit") return "";
            var wait = TimeSpan.Zero;
            Guard(() => wait = Run(command));
            Pump(wait);
            return Render();
        }

        // The screen as it is now (the host shows it right after the start).
        public static string Render() {
            NativeTree.Pass();
            return Screen();
        }

        internal static void Log(string line) {
            lock (lines) lines.Add(line);
        }

        /// <summary>
        /// An exception from app code is logged and the session goes on, while on a device an
        /// unhandled exception on the UI thread ends the app.
        /// </summary>
        internal static void Guard(Action action) {
            try { action(); } catch (Exception e) { Report(e); }
        }

        static void Report(Exception e) {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Log($"[error] {e.GetType().Name}: {e.Message}");
            Console.Error.WriteLine(e);
        }

        // What the app and the other stand-ins write to the console shows under the next screen.
        internal static void Clear() {
            lock (lines) lines.Clear();
            if (captured) return;
            captured = true;
            Console.SetOut(new LineWriter());
        }

        sealed class LineWriter : TextWriter {
            readonly StringBuilder line = new StringBuilder();
            public override Encoding Encoding => Encoding.UTF8;
            public override void Write(char c) {
                lock (line) {
                    if (c == '\n') { Log(line.ToString()); line.Clear(); } else if (c != '\r') line.Append(c);
                }
            }
        }

        // Runs the UI thread's queue for `wait` and then until idle; an exception from app code is reported and pumping goes on.
        static void Pump(TimeSpan wait) {
            var end = DateTime.UtcNow + wait;
            for (var tries = 0; tries < 20; tries++) {
                try {
                    MainLoop.Pump(end - DateTime.UtcNow);
                    MainLoop.PumpUntilIdle(TimeSpan.FromMilliseconds(250), TimeSpan.FromSeconds(3));
                    return;
                } catch (Exception e) { Report(e); }
            }
        }

        // Runs one command; returns how long to let the app run before it goes idle.
        static TimeSpan Run(string command) {
            var (verb, rest) = Split(command);
            var activity = Host.Activity;
            var instrumentation = new Instrumentation();
            var alert = DialogQueue.Open.LastOrDefault();
            switch (verb.ToLowerInvariant()) {
                case "": break;
                case "tap" or "hold" or "type" or "set" or "swipe" or "enter" when alert != null:
                    Log("an alert is open: 'answer' it or go 'back'");
                    break;
                case "tap": {
                    var key = Unquote(rest);
                    var element = Find(key);
                    if (element != null && ImageOf(element) == key && NativeTree.Get(element)?.Control is TextView field) TouchDrawable(field);
                    else Touch(element);
                    break;
                }
                case "hold": Hold(Find(Unquote(rest))); break;
                case "type": {
                    var (name, text) = Split(rest);
                    Type(name, Unquote(text));
                    break;
                }
                case "set": {
                    var (name, more) = Split(rest);
                    var (property, value) = Split(more);
                    Set(name, property, Unquote(value));
                    break;
                }
                case "swipe": {
                    var at = rest.LastIndexOf(' ');
                    Swipe(Unquote(rest.Substring(0, Math.Max(at, 0))), rest.Substring(at + 1).ToLowerInvariant());
                    break;
                }
                case "enter": Enter(); break;
                case "answer": Answer(Unquote(rest)); break;
                case "back" when alert != null: alert.Answer(alert.Buttons.Last()); break;
                case "back": activity.OnBackPressed(); break;
                case "sleep":
                    instrumentation.CallActivityOnPause(activity);
                    instrumentation.CallActivityOnStop(activity);
                    break;
                case "resume":
                    instrumentation.CallActivityOnRestart(activity);
                    instrumentation.CallActivityOnStart(activity);
                    instrumentation.CallActivityOnResume(activity);
                    break;
                case "bt" when rest == "on" || rest == "off": SimulatedAir.SetRadio(rest == "on"); break;
                case "wait": return TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture));
                default: Log($"unknown command '{command}'"); break;
            }
            return TimeSpan.Zero;
        }

        static (string first, string rest) Split(string text) {
            var m = Regex.Match(text.Trim(), "^(\"[^\"]*\"|\\S*)\\s*(.*)$");
            return (Unquote(m.Groups[1].Value), m.Groups[2].Value);
        }

        static string Unquote(string text) {
            text = text.Trim();
            return text.Length > 1 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;
        }

        // The screen

        static string Screen() {
            var screen = new StringBuilder();
            var page = TopPage();
            screen.Append("== ").Append(page?.GetType().Name ?? "(no page)").AppendLine(Host.Activity?.Asleep == true ? " (in the background) ==" : " ==");
            if (page != null)
                foreach (var (element, depth) in Visible(page, 1)) {
                    var line = Describe(element);
                    if (line != null) screen.Append(' ', depth * 2).AppendLine(line);
                }
            foreach (var alert in DialogQueue.Open.ToList()) {
                screen.AppendLine("-- alert: " + alert.Title);
                if (!string.IsNullOrEmpty(alert.Message)) screen.AppendLine("   " + alert.Message);
                screen.AppendLine("   " + string.Join(" ", alert.Buttons.Select(b => $"[{b}]")));
            }
            foreach (var dialog in OpenDialogs.Current)
                screen.AppendLine(dialog is ProgressDialog p && p.IsDeterministic ? $"-- progress: {p.Title} {p.PercentComplete}%" : $"-- loading: {dialog.Title}");
            lock (lines) {
                foreach (var line in lines) screen.AppendLine(line);
                lines.Clear();
            }
            return screen.ToString().TrimEnd('\n');
        }

        static Page TopPage() {
            var page = NativeTree.Roots().LastOrDefault();
            while (page is NavigationPage navigation && navigation.CurrentPage != null) page = navigation.CurrentPage;
            return page;
        }

        static IEnumerable<(Element element, int depth)> Visible(Element parent, int depth) {
            foreach (var child in parent.LogicalChildrenInternal.ToList()) {
                if (child is VisualElement v && !v.IsVisible || OffPage(child)) continue;
                yield return (child, depth);
                foreach (var d in Visible(child, depth + 1)) yield return d;
            }
        }

        // A carousel lays its items side by side and scrolls the selected one into view: the others are off the screen.
        static bool OffPage(Element e) => Ancestors(e).Skip(1).FirstOrDefault(a => Is(a, "CarouselView")) is Element c
            && Property(c, "Items") is System.Collections.IList items && items.Contains(e) && items.IndexOf(e) != (int)Property(c, "SelectedItemIndex");

        static string Describe(Element element) {
            var name = NameOf(element);
            var text = TextOf(element);
            string shown;
            switch (element) {
                case Label _ when string.IsNullOrEmpty(text) && name == null: return null;
                case Image _ when ImageOf(element) == null && name == null: return null;
                case Label _: case Button _: shown = $"\"{text}\""; break;
                case Entry entry: shown = (string.IsNullOrEmpty(entry.Text) ? $"({text})" : $"\"{text}\"") + (ImageOf(entry) is string drawable ? " " + drawable : ""); break;
                case Image _: case ImageButton _: shown = ImageOf(element); break;
                default:
                    shown = StateOf(element);
                    if (shown == null) return null;
                    break;
            }
            var state = element is ImageButton ? StateOf(element) : null;
            return element.GetType().Name + " " + shown + (state == null ? "" : " " + state) + (name == null ? "" : $" [{name}]");
        }

        static string TextOf(Element element) => (element switch {
            Label label when label.FormattedText != null => string.Concat(label.FormattedText.Spans.Select(s => s.Text)),
            Label label => label.Text,
            Button button => button.Text,
            Entry entry => string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text,
            _ => null
        })?.Replace("\r", "").Replace('\n', ' ');

        // An image's source, or the drawable a text field shows beside its text (the entry's clear button).
        static string ImageOf(Element element) => ((element as Image)?.Source ?? (element as ImageButton)?.Source) is FileImageSource f ? f.File
            : (NativeTree.Get(element)?.Control as TextView)?.GetCompoundDrawables().OfType<ResourceDrawable>().FirstOrDefault()?.Name;

        static string StateOf(Element element) {
            if (Is(element, "ToggleImageButton")) return (bool)Property(element, "IsChecked") ? "checked" : "unchecked";
            if (Is(element, "SliderView") || Is(element, "TemperaturePicker"))
                return "value " + Convert.ToString(Property(element, "Value"), CultureInfo.InvariantCulture);
            if (Is(element, "TimePicker") && Property(element, "DateTime") is DateTime time) return "time " + time.ToString("HH:mm", CultureInfo.InvariantCulture);
            return null;
        }

        static bool Is(object o, string typeName) {
            for (var t = o.GetType(); t != null; t = t.BaseType) if (t.Name == typeName) return true;
            return false;
        }

        static object Property(object o, string name) => o.GetType().GetProperty(name)?.GetValue(o);

        // The name the element's XAML gave it: looked up in the name scopes above it.
        static string NameOf(Element element) =>
            Ancestors(element).Select(e => NameScope.GetNameScope(e)?.NameOf(element)).FirstOrDefault(n => n != null);

        // The touches

        // The elements a touch can reach, in tree order.
        static IEnumerable<Element> OnScreen() => Visible(TopPage() ?? (Element)Application.Current, 0).Select(v => v.element);

        static Element Find(string key) {
            var visible = OnScreen().ToList();
            bool Match(string s, StringComparison c) => s != null && s.Equals(key, c);
            var found = new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase }
                .Select(c => visible.FirstOrDefault(e => Match(NameOf(e), c) || Match(TextOf(e), c) || Match(ImageOf(e), c)
                    || (e as Label)?.FormattedText?.Spans.Any(s => Match(s.Text, c)) == true)).FirstOrDefault(e => e != null)
                ?? visible.FirstOrDefault(e => Match(e.GetType().Name, StringComparison.OrdinalIgnoreCase));
            if (found == null) Log($"no element '{key}'");
            return found;
        }

        static void Touch(Element element) {
            for (var e = element; e != null && !(e is Page); e = e.Parent) {
                if (e is VisualElement v && v.InputTransparent) continue;
                switch (e) {
                    case Button button: button.SendClicked(); return;
                    case ImageButton button: button.SendClicked(); return;
                    case Cell cell when Ancestors(cell).OfType<ListView>().FirstOrDefault() is ListView list: list.NotifyItemTapped(cell.BindingContext); return;
                    case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                        foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped(view);
                        return;
                }
            }
            if (element != null) Log($"'{element.GetType().Name}' takes no touch");
        }

        // A long press goes to the native view an attached effect listens on; when nothing handles it, it ends as a click.
        static void Hold(Element element) {
            foreach (var e in Ancestors(element)) {
                var node = NativeTree.Get(e);
                if (node != null && node.Effects.Count > 0 && (node.Control?.PerformLongClick() == true || node.Container.PerformLongClick())) return;
            }
            Touch(element);
        }

        // A touch on a text field's drawable, which sits at its right edge: down, then up, to the field's touch listeners.
        static void TouchDrawable(TextView field) {
            field.DispatchTouch(new MotionEvent(MotionEventActions.Down, field.Width));
            field.DispatchTouch(new MotionEvent(MotionEventActions.Up, field.Width));
        }

        // The keyboard's return key on the entry that has the focus.
        static void Enter() {
            var entry = OnScreen().OfType<Entry>().FirstOrDefault(e => NativeTree.Get(e)?.Control?.IsFocused == true);
            if (entry == null) Log("no entry has the focus");
            else entry.SendCompleted();
        }

        static IEnumerable<Element> Ancestors(Element element) {
            for (var e = element; e != null; e = e.Parent) yield return e;
        }

        static void Type(string name, string text) {
            var element = Find(name);
            if (element == null) return;
            if (!(element is Entry entry)) Log($"'{name}' is not an entry");
            else if (NativeTree.Get(entry)?.Control is EditText edit) {
                edit.SetFocused(true);
                // The whole text replaces what was there in one assignment, while a keyboard adds
                // characters one at a time at the cursor.
                edit.Text = text;
            } else entry.Text = text;
        }

        // A picker or slider moved to a value: through the renderer's native control when it has that property, else on the Forms element.
        static void Set(string name, string property, string value) {
            var element = Find(name);
            if (element == null) return;
            var control = NativeTree.Get(element)?.Control;
            // A number picker scrolls to the row showing that value; a value no row shows is set on the Forms element.
            if (control is NumberPicker picker && property.Equals("Value", StringComparison.OrdinalIgnoreCase)) {
                var row = picker.DisplayedValues?.ToList().FindIndex(v => v.TrimEnd('°') == value.TrimEnd('°')) ?? -1;
                if (row >= 0) {
                    picker.Scroll(picker.MinValue + row);
                    return;
                }
                control = null;
            }
            // A time picker's wheels turn to that time as a user turns them: the hour, then the minute.
            var wheels = (control as ViewGroup)?.Children.OfType<global::Android.Widget.TimePicker>().FirstOrDefault();
            if (wheels != null && property.Equals("DateTime", StringComparison.OrdinalIgnoreCase)) {
                var time = (DateTime)Xaml.TypeConversion.ConvertTo(value, typeof(DateTime));
                wheels.Hour = time.Hour;
                wheels.Minute = time.Minute;
                return;
            }
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            object target = control;
            var p = control?.GetType().GetProperty(property, flags);
            if (p?.CanWrite != true) (target, p) = (element, element.GetType().GetProperty(property, flags));
            if (p?.CanWrite != true) {
                Log($"'{name}' has no property {property}");
                return;
            }
            p.SetValue(target, Xaml.TypeConversion.ConvertTo(value, p.PropertyType));
            if (target == element && p.Name == "Value" && Is(element, "SliderView"))
                (Property(element, "UpdateValueCommand") as ICommand)?.Execute(p.GetValue(element));
        }

        static void Swipe(string name, string direction) {
            var element = Find(name);
            if (element == null) return;
            var d = direction == "left" ? SwipeDirection.Left : SwipeDirection.Right;
            foreach (var view in Ancestors(element).Concat(Visible(element, 0).Select(v => v.element)).OfType<View>()) {
                var swipes = view.GestureRecognizers.OfType<SwipeGestureRecognizer>().Where(s => (s.Direction & d) != 0).ToList();
                foreach (var swipe in swipes) swipe.SendSwiped(view, d);
                if (swipes.Count > 0) return;
            }
            Log($"'{name}' takes no swipe {direction}");
        }

        static void Answer(string button) {
            var alert = DialogQueue.Open.LastOrDefault();
            var chosen = alert?.Buttons.FirstOrDefault(b => b == button) ?? alert?.Buttons.FirstOrDefault(b => string.Equals(b, button, StringComparison.OrdinalIgnoreCase));
            if (alert == null) Log("no alert is open");
            else if (chosen == null) Log($"no button '{button}'");
            else alert.Answer(chosen);
        }
    }
}
