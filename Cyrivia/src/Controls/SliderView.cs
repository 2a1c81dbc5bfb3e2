/*
 * A vertical slider whose parts come from its control template and are looked up by name: a
 * background track, a fill view and a thumb. The Min, Max and Value callbacks pull Value back
 * inside [Min, Max]. An in-range value is drawn by UpdateViews, which sets the fill height and the
 * thumb offset, and then ValueChanged fires. A pan anywhere on the control turns the drag distance
 * back into a Value rounded to a whole number and executes UpdateValueCommand. IsDirectionReversed
 * anchors the fill at the top instead of the bottom.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Cyrivia.Controls
{
    public class SliderView : TemplatedView
    {
        /// <summary>
        /// Fill height when the pan began. Every Running update measures the drag from this height.
        /// </summary>
        double _fillHeightAtPanStart;
        /// <summary>
        /// Drag distance for the current pan, with its sign flipped when the direction is reversed.
        /// </summary>
        double _totalY;

        public static BindableProperty MinProperty =
            BindableProperty.Create(
                    propertyName: nameof(Min),
                    returnType: typeof(double),
                    declaringType: typeof(SliderView),
                    defaultValue: 0.0,
                    propertyChanged: (b, o, n) => ((SliderView)b).OnMinPropertyChanged((double)n));

        public static BindableProperty MaxProperty =
            BindableProperty.Create(
                    propertyName: nameof(Max),
                    returnType: typeof(double),
                    declaringType: typeof(SliderView),
                    defaultValue: 1.0,
                    propertyChanged: (b, o, n) => ((SliderView)b).OnMaxPropertyChanged((double)n));

        /// <summary>
        /// Two-way by default, so values set by dragging flow back to the bound source.
        /// </summary>
        public static BindableProperty ValueProperty =
            BindableProperty.Create(
                    propertyName: nameof(Value),
                    returnType: typeof(double),
                    declaringType: typeof(SliderView),
                    defaultValue: 0.0,
                    defaultBindingMode: BindingMode.TwoWay, 
                    propertyChanged: (b, o, n) => ((SliderView)b).OnValuePropertyChanged((double)o, (double)n));

        public static BindableProperty MinOffsetProperty =
            BindableProperty.Create(
                    propertyName: nameof(MinOffset),
                    returnType: typeof(double),
                    declaringType: typeof(SliderView),
                    defaultValue: 0.0,
                    propertyChanged: (b, o, n) => ((SliderView)b).OnMinOffsetPropertyChanged());

        public static BindableProperty IsDirectionReversedProperty =
            BindableProperty.Create(
                    propertyName: nameof(IsDirectionReversed),
                    returnType: typeof(bool),
                    declaringType: typeof(SliderView),
                    defaultValue: false,
                    propertyChanged: (b, o, n) => ((SliderView)b).OnIsDirectionReversedPropertyChanged());

        public static BindableProperty UpdateValueCommandProperty  =
            BindableProperty.Create(
                    propertyName: nameof(UpdateValueCommand),
                    returnType: typeof(ICommand),
                    declaringType: typeof(SliderView),
                    defaultValue: default(ICommand));

        public event EventHandler<double> ValueChanged;

        public double Min
        {
            get => (double)GetValue(MinProperty);
            set => SetValue(MinProperty, value);
        }

        public double Max
        {
            get => (double)GetValue(MaxProperty);
            set => SetValue(MaxProperty, value);
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double MinOffset
        {
            get => (double)GetValue(MinOffsetProperty);
            set => SetValue(MinOffsetProperty, value);
        }

        public bool IsDirectionReversed
        {
            get => (bool)GetValue(IsDirectionReversedProperty);
            set => SetValue(IsDirectionReversedProperty, value);
        }

        public ICommand UpdateValueCommand
        {
            get => (ICommand)GetValue(UpdateValueCommandProperty);
            set => SetValue(UpdateValueCommandProperty, value);
        }

        public SliderView()
        {
            AddPanGestureRecognizer();
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            // The named parts only exist once the template root is added. Anchoring and drawing
            // are therefore done here.
            OnIsDirectionReversedPropertyChanged();
            UpdateViews();
        }

        void OnMinPropertyChanged(double newMin)
        {
            // Assigning Value sends control through OnValuePropertyChanged, which redraws. Only
            // the else branch needs its own redraw.
            if (Value < newMin)
                Value = newMin;
            else
                UpdateViews();
        }

        void OnMaxPropertyChanged(double newMax)
        {
            if (Value > newMax)
                Value = newMax;
            else
                UpdateViews();
        }

        void OnValuePropertyChanged(double oldValue, double newValue)
        {
            // Setting Value inside its own callback runs the callback again with the limited
            // value. For example, with Max 10, setting 15 leads to a second call with 10, which
            // redraws and raises ValueChanged(10) once.
            if (newValue > Max)
            {
                Value = Max;
                return;
            }

            if (newValue < Min)
            {
                Value = Min;
                return;
            }

            UpdateViews();
            ValueChanged?.Invoke(this, Value);
        }

        void OnMinOffsetPropertyChanged()
        {
            UpdateViews();
        }

        void OnIsDirectionReversedPropertyChanged()
        {
            var progressFillView = ProgressFillView;
            if (progressFillView == null)
                return;

            // Reversed mode anchors the fill and thumb to the top, so they grow downward.
            // Otherwise they sit at the bottom and grow upward.
            progressFillView.VerticalOptions = IsDirectionReversed ? LayoutOptions.Start : LayoutOptions.End;
            ThumbView.VerticalOptions = IsDirectionReversed ? LayoutOptions.Start : LayoutOptions.End;
            UpdateViews();
        }

        protected View RootView => (View)Children.FirstOrDefault();

        protected double ProgressBkgndViewHeight
        {
            get
            {
                var progressBkgndView = (View)RootView?.FindByName("_progressBkgndView");
                // -1 stands for a missing background view, and UpdateViews skips drawing on it.
                return progressBkgndView?.Height ?? -1;
            }
        }

        protected View ProgressFillView => (View)RootView?.FindByName("_progressFillView");
        protected View ThumbView =>        (View)RootView?.FindByName("_thumbView");


        void ThumbViewPanned(object sender, PanUpdatedEventArgs e)
        {
            var bkgndHeight = ProgressBkgndViewHeight;

            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    _fillHeightAtPanStart = ProgressFillView.Height;
                    _totalY = e.TotalY;
                    break;
                case GestureStatus.Running:
                    // Dragging up gives a negative TotalY, which adds to the fill when not
                    // reversed. For example, a start fill of 100 and TotalY -30 give a fill of
                    // 130.
                    _totalY = IsDirectionReversed ? -e.TotalY : e.TotalY;

                    var curfillHeight = _fillHeightAtPanStart - _totalY;

                    // Keeps the fill between 0 and the track height.
                    if (curfillHeight > bkgndHeight)
                        curfillHeight = bkgndHeight;

                    if (curfillHeight < 0)
                        curfillHeight = 0;

                    // Inverts the mapping in UpdateViews. With Min 0, Max 10, MinOffset 20, track
                    // 220 and fill 120, this gives 10 * (100 / 200) = 5. A fill below MinOffset
                    // gives a value below Min, which the Value callback then raises to Min.
                    var newValue = Min + (Max - Min) * ((curfillHeight - MinOffset) / ((bkgndHeight - MinOffset)));
                    // Math.Round rounds midpoints to even by default, so 2.5 becomes 2 and 3.5
                    // becomes 4.
                    newValue = Math.Round(newValue);
                    Value = newValue;

                    // Runs on every Running update, with Value already limited to [Min, Max].
                    UpdateValueCommand?.Execute(Value);
                    break;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Part heights are only known after layout, so the fill and thumb are recomputed on
            // every size change.
            UpdateViews();
        }

        protected virtual void UpdateViews()
        {
            var bkgndViewHeight = ProgressBkgndViewHeight;
            var fillView = ProgressFillView;
            var thumbView = ThumbView;

            // Skips drawing until the template parts exist.
            if (bkgndViewHeight == -1 || fillView == null || thumbView == null)
                return;

            var progress = (Value - Min) / (Max - Min);
            // The fill starts at MinOffset when Value equals Min and reaches the full track at
            // Max. For example, track 220, MinOffset 20 and progress 0.5 give 120.
            var fillHeight = (bkgndViewHeight - MinOffset) * progress + MinOffset;
            fillView.HeightRequest = Math.Min(fillHeight, bkgndViewHeight);

            // Centres the thumb on the fill's edge. With fill 120 and thumb HeightRequest 20 the
            // offset is 110. The sign moves it up, or down when reversed.
            var thumbOffset = Math.Min((fillHeight - thumbView.HeightRequest / 2), bkgndViewHeight);
            thumbView.TranslationY = (IsDirectionReversed ? 1 : -1) * thumbOffset;
        }

        void AddPanGestureRecognizer()
        {
            // The recognizer is attached to the whole control, so a pan anywhere moves the value,
            // not only a pan on the thumb.
            var panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += ThumbViewPanned;
            GestureRecognizers.Add(panGesture);
        }
    }
}
