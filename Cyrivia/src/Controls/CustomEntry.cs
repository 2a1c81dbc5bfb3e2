/*
 * A plain Entry subtype with an empty constructor and no added members.
 */
using Xamarin.Forms;

namespace Cyrivia.Controls
{
    public class CustomEntry : Entry
    {
        public CustomEntry()
        {

        }
    }
}
