// Stand-in for Mono.Android's Android.Views: the window of an activity (its flags written as
// "[window] flags=..."), views and the enums the renderers set.
using System;
using Android.Content;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        None = 0,
        KeepScreenOn = 0x80
    }

    [Flags]
    public enum GravityFlags
    {
        CenterVertical = 0x10,
        End = 0x800005
    }

    public enum TextAlignment
    {
        Gravity = 1,
        Center = 4
    }

    public class Window
    {
        private WindowManagerFlags _flags;

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
        {
            _flags = (_flags & ~mask) | (flags & mask);
            Console.WriteLine($"[window] flags={_flags}");
        }

        public void ClearFlags(WindowManagerFlags flags) => SetFlags(0, flags);
    }

    public class View
    {
        public View(Context context) => Context = context;

        public Context Context { get; }

        public TextAlignment TextAlignment { get; set; }

        public Android.Graphics.Color BackgroundColor { get; private set; }

        public virtual void SetBackgroundColor(Android.Graphics.Color color) => BackgroundColor = color;

        /// <summary>
        /// This draws nothing, not even the colour from SetBackgroundColor; Android's View.Draw
        /// draws the background and the content.
        /// </summary>
        public virtual void Draw(Android.Graphics.Canvas canvas)
        {
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }
    }
}
