/*
 * Registers an Android renderer for every Xamarin.Forms Picker that sets the native field's
 * gravity to End once the base renderer has built the control.
 */
using Android.Content;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AGravity = Android.Views.GravityFlags;

[assembly: ExportRenderer(typeof(Picker), typeof(RalmeRia.Droid.CustomRenderers.RightAlignedPickerRenderer))]

namespace RalmeRia.Droid.CustomRenderers
{
    public class RightAlignedPickerRenderer : PickerRenderer
    {
        public RightAlignedPickerRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            // The base call creates the native control, so it must run before Control is read or
            // the gravity change would be skipped.
            base.OnElementChanged(e);

            if (Control != null)
            {
                // Right-aligns the picker's selected text inside its field.
                Control.Gravity = AGravity.End;

            }
        }
    }
}
