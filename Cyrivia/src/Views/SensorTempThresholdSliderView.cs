/*
 * Extends the slider by sizing a named mask view to whatever background height the progress fill
 * does not take up, after the base update.
 */
using Cyrivia.Controls;

namespace Cyrivia.Views
{
    internal class SensorTempThresholdSliderView : SliderView
    {
        private Xamarin.Forms.View ProgressFillMaskView
        {
            get
            {
                return (Xamarin.Forms.View)RootView?.FindByName("_progressFillMaskView");
            }
        }

        protected override void UpdateViews()
        {
            base.UpdateViews();

            var bkgndViewHeight = ProgressBkgndViewHeight;
            var progressFillView = ProgressFillView;
            var progressFillMaskView = ProgressFillMaskView;

            // Leaves the mask unchanged if the background height is -1 or either view is not
            // found.
            if (bkgndViewHeight == -1 || progressFillView == null || progressFillMaskView == null) return;

            // Example: background 100 and fill 30 give a mask of 70.
            progressFillMaskView.HeightRequest = bkgndViewHeight - progressFillView.HeightRequest;
        }
    }
}
