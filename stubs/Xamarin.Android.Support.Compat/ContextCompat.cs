// Stand-in for Xamarin.Android.Support.Compat: only ContextCompat.GetDrawable, which hands back a drawable that carries its resource id (no bitmap).
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Support.V4.Content {
    public static class ContextCompat {
        public static Drawable GetDrawable(Context context, int id) => new ResourceDrawable(id);
    }
}
