// Stand-in for Mono.Android's Android.Widget: text fields, and toasts written as "[toast] text".
using System;
using Android.Content;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast
    {
        private readonly string _text;

        private Toast(string text) => _text = text;

        /// <summary>
        /// The context and duration are ignored, and Show prints at once; Android shows the toast
        /// on screen for the given length.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Console.WriteLine($"[toast] {_text}");
    }

    public class TextView : Android.Views.View
    {
        public TextView(Context context) : base(context)
        {
        }

        public Android.Views.GravityFlags Gravity { get; set; }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }
}
