/*
 * Flips the inherited checked state on every click, which swaps the shown image.
 */
using Xamarin.Forms;

namespace Cyrivia.Controls
{
    public class CheckBoxImageButton : ToggleImageButton
    {
        public CheckBoxImageButton()
        {
            Clicked += (_, __) => SetValue(IsCheckedProperty, !IsChecked);
        }
    }
}
