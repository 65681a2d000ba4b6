/*
 * Replaces the default Android renderer for every Xamarin.Forms Entry through the assembly-level
 * export. Once the native control exists, it centers the text and paints an AliceBlue background.
 */
using Android.Content;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AColor = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(Entry), typeof(RalmeRia.Droid.CustomRenderers.EntryRenderer))]

namespace RalmeRia.Droid.CustomRenderers
{
    public class EntryRenderer : Xamarin.Forms.Platform.Android.EntryRenderer
    {
        public EntryRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);

            // Control stays null until the native view has been created, so styling is applied
            // only once that view exists.
            if (Control != null)
            {
                Control.Gravity = GravityFlags.CenterVertical;
                TextAlignment = Android.Views.TextAlignment.Center;

                this.SetBackgroundColor(AColor.AliceBlue);
            }
        }
    }
}
