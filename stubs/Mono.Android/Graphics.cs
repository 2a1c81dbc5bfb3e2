// Stand-in for Mono.Android (Android.Graphics and Drawables): nothing is kept or rasterized, but the resource id a drawable comes from.

namespace Android.Graphics {
    public struct Color {
        readonly int argb;
        internal Color(byte r, byte g, byte b, byte a) { argb = a << 24 | r << 16 | g << 8 | b; }
        public static explicit operator int(Color c) => c.argb;
    }

    public class Shader : Java.Lang.Object {
        public sealed class TileMode : Java.Lang.Object {
            TileMode() { }
            public static readonly TileMode Repeat = new TileMode();
        }
    }

    public class LinearGradient : Shader {
        /// <summary>
        /// Every argument is ignored in this stub, while Android's LinearGradient keeps the points,
        /// colors, positions and tile mode to shade with.
        /// </summary>
        public LinearGradient(float x0, float y0, float x1, float y1, int[] colors, float[] positions, TileMode tile) { }
    }
}

namespace Android.Graphics.Drawables.Shapes {
    public abstract class Shape : Java.Lang.Object { }
    public class RectShape : Shape { }
}

namespace Android.Graphics.Drawables {
    public abstract class Drawable : Java.Lang.Object { }

    internal sealed class ResourceDrawable : Drawable {
        public ResourceDrawable(int id) { Id = id; }
        public int Id { get; }
        public string Name => Android.Runtime.ResourceIdManager.NameOf("Drawable", Id);
    }

    public class ShapeDrawable : Drawable {
        public Shapes.Shape Shape { get; set; }
        /// <summary>
        /// The factory is dropped in this stub; Android keeps it and calls Resize for a new shader
        /// when the drawable's size changes.
        /// </summary>
        public void SetShaderFactory(ShaderFactory factory) { }

        public abstract class ShaderFactory : Java.Lang.Object {
            protected ShaderFactory() { }
            public abstract Shader Resize(int width, int height);
        }
    }

    public class PaintDrawable : ShapeDrawable { }
}
