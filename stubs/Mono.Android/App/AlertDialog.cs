// Stand-in for Mono.Android's Android.App.AlertDialog: a shown dialog is written as
// "[dialog] title: message -> button"; its positive button (else its negative one) is pressed.
using System;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public class AlertDialog
    {
        public class Builder
        {
            private readonly Context _context;
            private string _title;
            private string _message;
            private (string Text, EventHandler<DialogClickEventArgs> Handler)? _positive;
            private (string Text, EventHandler<DialogClickEventArgs> Handler)? _negative;

            public Builder(Context context) => _context = context;

            public Builder SetTitle(string title)
            {
                _title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                _message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _positive = (text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _negative = (text, handler);
                return this;
            }

            /// <summary>
            /// Unlike Android, which waits for the user, Show presses the positive button (else the
            /// negative one) itself by posting its handler; which is -1 or -2, as Android's
            /// BUTTON_POSITIVE and BUTTON_NEGATIVE.
            /// </summary>
            public AlertDialog Show()
            {
                var dialog = new AlertDialog();
                var button = _positive ?? _negative;
                var which = _positive != null ? -1 : -2;
                Console.WriteLine($"[dialog] {(string.IsNullOrEmpty(_title) ? "" : _title + ": ")}{_message}{(button == null ? "" : " -> " + button.Value.Text)}");
                if (button != null)
                    new Handler(Looper.MainLooper).Post(() => button.Value.Handler?.Invoke(dialog, new DialogClickEventArgs(which)));
                return dialog;
            }
        }
    }
}
