/*
 * A view type that declares no members of its own.
 */
using Xamarin.Forms;

namespace Cyrivia.Controls
{
    public class CyriviaSlider : View
    {
    }
}
