/*
 * Code-behind for a XAML-defined view; its constructor only loads the markup.
 */
using Xamarin.Forms;

namespace Cyrivia.Controls
{
    public partial class TickBar : ContentView
    {
        public TickBar()
        {
            InitializeComponent();
        }
    }
}
