/*
 * Attached ItemCount property that sets a layout's BindableLayout items source to the integers
 * from 0 up to count minus one.
 */
using System.Linq;
using Xamarin.Forms;

namespace Cyrivia.Common
{
    public static class BindableLayoutEx
    {
        /// <summary>
        /// The double is truncated, so 3.7 yields 0, 1, 2; a negative count makes Enumerable.Range
        /// throw.
        /// </summary>
        public static readonly BindableProperty ItemCountProperty =
            BindableProperty.CreateAttached("ItemCount", typeof(double), typeof(BindableLayoutEx), 0.0,
            propertyChanged: (b, o, n) => BindableLayout.SetItemsSource(b, Enumerable.Range(0, (int)(double)n)));

        public static double GetItemCount(BindableObject view)
        {
            return (double)view.GetValue(ItemCountProperty);
        }

        public static void SetItemCount(BindableObject view, double value)
        {
            view.SetValue(ItemCountProperty, value);
        }
    }
}
