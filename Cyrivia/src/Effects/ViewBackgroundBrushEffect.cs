/*
 * Routing effect that holds a Brush and raises PropertyChanged for Brush so a listener can
 * repaint. OnAttached stores the element and, if a brush is set, subscribes to its SizeChanged
 * event; OnDetached unsubscribes and clears the element. While attached, changing the brush or
 * resizing the view both raise the notification. Resize notifications are posted to the main
 * thread. The element must be a View, because the subscription casts it.
 */
using System;
using System.ComponentModel;
using Cyrivia.Common;
using Xamarin.Forms;

namespace Cyrivia.Effects
{
    public class ViewBackgroundBrushEffect : RoutingEffect, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        Brush _brush;
        Element _element;

        public Brush Brush
        {
            get { return _brush; }
            set
            {
                // Setting the same brush again raises nothing.
                if (_brush != value)
                {
                    Brush oldValue = _brush;
                    _brush = value;
                    OnBrushChanged(oldValue, value);
                }
            }
        }

        public ViewBackgroundBrushEffect(Brush brush) :
           base($"Effects.{nameof(ViewBackgroundBrushEffect)}")
        {
            _brush = brush;
        }

        public void OnAttached(Element element)
        {
            _element = element;
            if (_brush != null)
                SubscribeToSizeChanged(true);
        }

        public void OnDetached()
        {
            SubscribeToSizeChanged(false);
            _element = null;
        }

        void OnBrushChanged(Brush oldBrush, Brush newBrush)
        {
            // Before attachment the new brush is only stored; OnAttached picks it up later.
            if (_element == null)
                return;

            // Going from one non-null brush to another unsubscribes and then resubscribes, so
            // exactly one handler stays attached; a null brush leaves none.
            if (oldBrush != null)
                SubscribeToSizeChanged(false);

            if (newBrush != null)
                SubscribeToSizeChanged(true);

            RaisePropertyChanged();
        }

        void AttachedViewSizeChanged(object sender, EventArgs e)
        {
            // SizeChanged can arrive during layout, so the notification is queued to the main
            // thread instead of being raised inline.
            Device.BeginInvokeOnMainThread(() => RaisePropertyChanged());
        }

        void RaisePropertyChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Brush)));
        }

        void SubscribeToSizeChanged(bool subscribe)
        {
            if (_element == null)
                return;

            if (subscribe)
            {
                ((View)_element).SizeChanged += AttachedViewSizeChanged;
            }
            else
            {
                ((View)_element).SizeChanged -= AttachedViewSizeChanged;
            }
        }
    }
}
