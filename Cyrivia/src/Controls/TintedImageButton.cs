/*
 * An ImageButton subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace Cyrivia.Controls
{
    public class TintedImageButton : ImageButton
    {
    }
}
