/*
 * Finds a named element under a templated view's first child and casts it to View; First throws if
 * the view has no children.
 */
using System.Linq;
using Xamarin.Forms;

namespace Cyrivia.Utility
{
    internal static class TemplatedViewExtensions
    {
        public static View GetTemplatedView(this TemplatedView templatedView, string name)
        {
            return (View)templatedView.Children.First()
                    .FindByName(name);
        }
    }
}
