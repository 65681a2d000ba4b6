/*
 * Replaces the default renderer for every Xamarin.Forms Frame, drawing it as usual and then
 * stroking a thin white rounded outline over it on each draw pass. The outline spans the whole
 * canvas, and its 4-unit corner radius is converted to pixels for the screen density.
 */
using Android.Content;
using Android.Graphics;
using APath = Android.Graphics.Path;
using AColor = Android.Graphics.Color;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ViewGroup = Android.Views.ViewGroup;

[assembly: ExportRenderer(typeof(Frame), typeof(RalmeRia.Droid.CustomRenderers.FrameRenderer))]

namespace RalmeRia.Droid.CustomRenderers
{
    public class FrameRenderer : Xamarin.Forms.Platform.Android.FrameRenderer
    {
        public FrameRenderer(Context context) : base(context)
        {

        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);

            // Drawing after base.Draw puts the outline on top of the frame's own background and
            // content.
            DrawOutline(canvas, canvas.Width, canvas.Height, 4);
        }

        void DrawOutline(Canvas canvas, int width, int height, float cornerRadius)
        {
            // Paint, path and rectangle wrap native Java objects and are disposed after each draw
            // so their handles are released.
            using (var paint = new Paint())
            {
                paint.AntiAlias = true;

                using (var path = new APath())
                using (var direction = APath.Direction.Cw)
                using (var style = Paint.Style.Stroke)
                using (var outline = new RectF(0, 0, width, height))
                {
                    // ToPixels scales density-independent units by screen density, e.g. a radius
                    // of 4 becomes 8 pixels at a density of 2.
                    float cornerWidth = Context.ToPixels(cornerRadius);
                    float cornerHeight = Context.ToPixels(cornerRadius);

                    path.AddRoundRect(outline, cornerWidth, cornerHeight, direction);

                    // The stroke width is given in raw pixels and is not density-converted, unlike
                    // the corner radius.
                    paint.StrokeWidth = 2;
                    paint.SetStyle(style);
                    paint.Color = Android.Graphics.Color.White;

                    canvas.DrawPath(path, paint);
                }
            }
        }
    }
}
