/*
 * Colors a background and positions a delta image from the temperature gap between a fan device's
 * two sensors. Setting the bindable Device property calls OnDeviceChanged, which first sets the
 * gradient brush and then adjusts the image margin. Both steps act only when the device is
 * connected and has both sensors; otherwise the brush is null and the margin is left as it was.
 */
using System;
using Xamarin.Forms;
using Cyrivia.Models;
using Cyrivia.Common;

namespace Cyrivia.Views
{
    public partial class TempDiffView : ContentView
    {
        #region -- Public properties --

        /// <summary>
        /// Every gradient starts from this color, whatever the temperature difference.
        /// </summary>
        static readonly Color _startColor = Color.FromHex("#FF6706");

        static readonly Color _endColor = Color.FromHex("#6392C7");

        /// <summary>
        /// The callback casts the bindable object back to this view and passes the new value, so
        /// every assignment, including null, re-runs OnDeviceChanged.
        /// </summary>
        public static BindableProperty DeviceProperty =
            BindableProperty.Create("Device", typeof(FanDevice), typeof(TempDiffView), null, propertyChanged: (b,o,n) => ((TempDiffView)b).OnDeviceChanged((FanDevice)n));

        public FanDevice Device
        {
            get { return (FanDevice)GetValue(DeviceProperty); }
            set { SetValue(DeviceProperty, value); }
        }

        #endregion / Public properties /


        #region -- Constructor --

        public TempDiffView ()
        {
            InitializeComponent();
        }

        #endregion / Constructor /

        
        #region -- Auxiliary methods --

        private void OnDeviceChanged(FanDevice newDevice)
        {
            _bkgnd.SetBackground(GetTempDiffGradientBrush(newDevice));

            UpdateTempDotsDiff(newDevice);
        }

        Brush GetTempDiffGradientBrush(FanDevice device)
        {
            if(device?.IsConnected != true || device.TempSensorA == null || device.TempSensorB == null)
            {
                return null;
            }

            // The difference is rounded to whole degrees so it can match the integer cases below.
            // Math.Round rounds halves to even: A=22.4 and B=18.9 give 3.5, which becomes 4, while
            // a gap of 2.5 becomes 2.
            double tempDiff = (int)Math.Round(Math.Abs(device.TempSensorA.CurrentTemperature - device.TempSensorB.CurrentTemperature), 0);

            Color startColor = _startColor;
            Color endColor;

            // Differences 0 and 1 share the warmest end color, 2 through 10 shift step by step
            // toward blue, and anything above 10 falls to the default.
            switch (tempDiff)
            {
                case 0:
                case 1:
                        endColor = Color.FromRgb(190, 146, 133);
                        break;

                case 2:
                        endColor = Color.FromRgb(151, 160, 170);
                        break;

                case 3:
                        endColor = Color.FromRgb(141, 160, 179);
                        break;

                case 4:
                        endColor = Color.FromRgb(132, 159, 189);
                        break;

                case 5:
                        endColor = Color.FromRgb(123, 159, 198);
                        break;

                case 6:
                        endColor = Color.FromRgb(113, 159, 208);
                        break;

                case 7:
                        endColor = Color.FromRgb(104, 159, 217);
                        break;

                case 8:
                        endColor = Color.FromRgb(94, 158, 227);
                        break;

                case 9:
                    endColor = Color.FromRgb(85, 158, 236);
                    break;

                case 10:
                    endColor = Color.FromRgb(75, 158, 246);
                    break;

                default:
                        endColor = Color.FromRgb(66, 155, 255);
                        break;
            }

            // The first stop keeps the default offset 0 and the second sits at offset 1, so the
            // brush runs across its full length.
            return new LinearGradientBrush()
            {
                GradientStops =
                {
                    new GradientStop  { Color = startColor },
                    new GradientStop  { Color = endColor, Offset = 1 }
                }
            };
        }

        void UpdateTempDotsDiff(FanDevice device)
        {
            if(device?.IsConnected != true || device.TempSensorA == null || device.TempSensorB == null)
            {
                return;
            }

            var topMargin = 0.0;
            // This uses the unrounded difference, so the test passes only for an exact even gap.
            // For example, 24 - 20 = 4 gives a 17 top margin, but 24.5 - 20 gives 0. Negative even
            // gaps also pass.
            if((device.TempSensorA.CurrentTemperature - device.TempSensorB.CurrentTemperature) % 2 == 0)
            {
                topMargin += 17;
            }

            _imgDeltaTempDiff.Margin = new Thickness(0, topMargin, 0, 0);
        }

        /// <summary>
        /// Each channel is interpolated linearly: offset 0 returns the start color, 1 returns the
        /// end color, and 0.5 gives the channel midpoints.
        /// </summary>
        static Color GetGradientInterpolatedStopColor(Color startColor, Color endColor, double offset)
        {
            return new Color(
                (endColor.R - startColor.R) * offset + startColor.R,
                (endColor.G - startColor.G) * offset + startColor.G,
                (endColor.B - startColor.B) * offset + startColor.B
            );
        }
        #endregion / Auxiliary methods /
    }
}
