// Stand-in for Mono.Android (Android.Graphics and Drawables): plain data holders; nothing is rasterized.
using System;

namespace Android.Graphics {
    public struct Color {
        readonly int argb;
        internal Color(int argb) { this.argb = argb; }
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
        public LinearGradient(float x0, float y0, float x1, float y1, int[] colors, float[] positions, TileMode tile) {
            Start = (x0, y0); End = (x1, y1); Colors = colors; Positions = positions; Tile = tile;
        }
        internal (float X, float Y) Start { get; }
        internal (float X, float Y) End { get; }
        internal int[] Colors { get; }
        internal float[] Positions { get; }
        internal TileMode Tile { get; }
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
        internal ShaderFactory Factory { get; private set; }
        public void SetShaderFactory(ShaderFactory factory) => Factory = factory;

        public abstract class ShaderFactory : Java.Lang.Object {
            protected ShaderFactory() { }
            public abstract Shader Resize(int width, int height);
        }
    }

    public class PaintDrawable : ShapeDrawable { }
}
