// Stand-in for Xamarin.Forms.Platform.Android (renderers and platform effects): no default renderers, measuring, layout, drawing or native input; a renderer is the element's container view.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Android.Widget;
using AColor = Android.Graphics.Color;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android {
    internal interface IElementRenderer {
        void SetElement(VisualElement element);
        AView NativeControl { get; }
    }

    /// <summary>
    /// Only the new element is carried here, whereas the Xamarin.Forms event args also expose
    /// OldElement; a renderer that needs the previous element has to keep it itself.
    /// </summary>
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element {
        internal ElementChangedEventArgs(TElement newElement) { NewElement = newElement; }
        public TElement NewElement { get; }
    }

    public abstract class ViewRenderer<TView, TNativeView> : ViewGroup, IElementRenderer where TView : View where TNativeView : AView {
        protected ViewRenderer(Context context) : base(context) { }

        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }
        AView IElementRenderer.NativeControl => Control;

        protected void SetNativeControl(TNativeView control) {
            Control = control;
            AddView(control);
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        void IElementRenderer.SetElement(VisualElement element) {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = (TView)element;
            if (Element != null) Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(Element));
        }
    }

    public abstract class ViewRenderer : ViewRenderer<View, AView> {
        protected ViewRenderer(Context context) : base(context) { }
    }

    public class FormsEditText : EditText {
        internal FormsEditText(Context context) : base(context) { }
    }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText> {
        public EntryRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e) {
            base.OnElementChanged(e);
            if (Control == null) {
                SetNativeControl(new FormsEditText(Context));
                Control.AfterTextChanged += (s, a) => Element.Text = Control.Text;
            }
            if (e.NewElement != null) Control.Text = e.NewElement.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == nameof(Entry.Text)) Control.Text = Element.Text;
        }
    }

    public class ImageButtonRenderer : ViewRenderer<ImageButton, AView> {
        public ImageButtonRenderer(Context context) : base(context) { }
    }

    public abstract class PlatformEffect : Effect {
        public ViewGroup Container { get; internal set; }
        public AView Control { get; internal set; }

        protected abstract void OnAttached();
        protected abstract void OnDetached();

        internal void Attach() => OnAttached();
        internal void Detach() => OnDetached();
    }

    public static class ColorExtensions {
        public static AColor ToAndroid(this Color color) =>
            new AColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
    }
}
