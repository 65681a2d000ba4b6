// Stand-in for Mono.Android's Android.Graphics: the drawing types the renderers use. There is no
// screen, so a canvas has a size and keeps nothing drawn.
using System;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a = 255)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Color AliceBlue => new Color(0xF0, 0xF8, 0xFF);
        public static Color White => new Color(0xFF, 0xFF, 0xFF);
    }

    public class Canvas
    {
        public Canvas(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public void DrawPath(Path path, Paint paint)
        {
        }
    }

    public class RectF : IDisposable
    {
        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left { get; }
        public float Top { get; }
        public float Right { get; }
        public float Bottom { get; }

        /// <summary>
        /// Dispose does nothing on these types in this stub, whereas Mono.Android releases the Java
        /// peer object.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class Paint : IDisposable
    {
        public bool AntiAlias { get; set; }
        public float StrokeWidth { get; set; }
        public Color Color { get; set; }
        public Style PaintStyle { get; private set; }

        public void SetStyle(Style style) => PaintStyle = style;

        public void Dispose()
        {
        }

        public sealed class Style : IDisposable
        {
            private Style()
            {
            }

            public static Style Stroke { get; } = new Style();

            public void Dispose()
            {
            }
        }
    }

    public class Path : IDisposable
    {
        /// <summary>
        /// All arguments are ignored, so in this stub the path stays empty whatever rectangle,
        /// radii or direction are given.
        /// </summary>
        public void AddRoundRect(RectF rect, float rx, float ry, Direction dir)
        {
        }

        public void Dispose()
        {
        }

        public sealed class Direction : IDisposable
        {
            private Direction()
            {
            }

            public static Direction Cw { get; } = new Direction();

            public void Dispose()
            {
            }
        }
    }
}
