/*
 * Caches two colors from the running application's resource dictionary in static fields.
 */
using Xamarin.Forms;

namespace Cyrivia
{
    internal static class AppResources
    {
        /// <summary>
        /// Read at type initialization, so Application.Current and both keys must already exist.
        /// </summary>
        public static Color AccentColor = (Color)Xamarin.Forms.Application.Current.Resources["AccentColor"];
        public static Color SecondaryColor = (Color)Xamarin.Forms.Application.Current.Resources["SecondaryColor"];
    }
}
