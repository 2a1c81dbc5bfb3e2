// Stand-in for Mono.Android (Android.Views): no measuring, layout or drawing, and a touch goes straight to the view's listeners; LayoutInflater builds view trees from the layout XML files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views {
    public class View : Java.Lang.Object {
        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }

        public Context Context { get; }
        public bool LongClickable { get; set; }
        public int Width { get; internal set; }
        public bool IsFocused { get; private set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        /// <summary>
        /// The body is empty, so the drawable is dropped. Android's View keeps it as its
        /// background.
        /// </summary>
        public void SetBackground(Drawable background) { }

        internal bool PerformLongClick() {
            var e = new LongClickEventArgs(true);
            LongClick?.Invoke(this, e);
            return LongClick != null && e.Handled;
        }
        internal bool DispatchTouch(MotionEvent ev) {
            var e = new TouchEventArgs(true, ev);
            Touch?.Invoke(this, e);
            return Touch != null && e.Handled;
        }
        internal void SetFocused(bool focused) {
            if (IsFocused == focused) return;
            IsFocused = focused;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(focused));
        }

        public class LongClickEventArgs : EventArgs {
            internal LongClickEventArgs(bool handled) { Handled = handled; }
            internal bool Handled { get; set; }
        }
        public class TouchEventArgs : EventArgs {
            internal TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }
        public class FocusChangeEventArgs : EventArgs {
            internal FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }
    }

    public class ViewGroup : View {
        internal readonly List<View> Children = new List<View>();
        internal ViewGroup(Context context) : base(context) { }
        internal ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public void AddView(View child) => Children.Add(child);

        public class LayoutParams : Java.Lang.Object {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            /// <summary>
            /// The width and height are ignored here. Android's LayoutParams stores them in its
            /// Width and Height fields.
            /// </summary>
            public LayoutParams(int width, int height) { }
        }
    }

    public enum MotionEventActions { Down = 0, Up = 1 }

    public sealed class MotionEvent : Java.Lang.Object {
        readonly float x;
        internal MotionEvent(MotionEventActions action, float x) { Action = action; this.x = x; }
        public MotionEventActions Action { get; }
        public float GetX() => x;
    }

    public class LayoutInflater : Java.Lang.Object {
        readonly Context context;
        internal LayoutInflater(Context context) { this.context = context; }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot) {
            var name = Android.Runtime.ResourceIdManager.NameOf("Layout", resource);
            var xml = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "layout", name + ".xml"));
            var view = Create(xml.Root);
            if (root != null && attachToRoot) { root.AddView(view); return root; }
            // Android gives the inflated view layout params from a non-null root even when it is
            // not attached. Here LayoutParameters stays unset.
            return view;
        }

        View Create(XElement e) {
            var typeName = e.Name.LocalName.Contains('.') ? e.Name.LocalName : "Android.Widget." + e.Name.LocalName;
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null)
                ?? throw new InvalidOperationException("Binary XML: error inflating class " + e.Name.LocalName);
            var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            // The attribute set passed here is null, so no XML attribute reaches the view. Android
            // passes the parsed attributes to this constructor.
            var view = (View)(withAttrs != null ? withAttrs.Invoke(new object[] { context, null })
                : type.GetConstructor(new[] { typeof(Context) }).Invoke(new object[] { context }));
            if (view is ViewGroup group) foreach (var child in e.Elements()) group.AddView(Create(child));
            return view;
        }
    }
}
