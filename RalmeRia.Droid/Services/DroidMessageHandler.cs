/*
 * Shows user-facing messages on Android, either as a long toast or as an alert dialog attached to
 * the Activity held in Context. The message-object overload sends each message to a toast or to
 * the title-and-body dialog. The cancellable variant adds a Cancel button and wires each button to
 * its own callback.
 */
using System;
using RalmeRia.Common;
using Android.App;
using Android.Content;

namespace RalmeRia.Droid.Services
{
    public class DroidMessageHandler

    {
        /// <summary>
        /// Must be set before any dialog can appear; both dialog methods return without showing
        /// anything while it is null.
        /// </summary>
        public Activity Context { get; set; }

        public void ShowMessage(Common.Messages.UserNotifyMessage message)
        {
            if (message == null)
                return;

            // Toast messages skip the dialog and show only the body, without the title.
            if (message.ShowToast)
            {
                Android.Widget.Toast.MakeText(this.Context, message.Body, Android.Widget.ToastLength.Long).Show();
                return;
            }
            ShowMessage(message.Title, message.Body);
        }
        public void ShowMessage(string title, string body)
        {
            if (Context == null)
                return;

            var builder = new AlertDialog.Builder(Context);
            builder.SetTitle(title);
            builder.SetMessage(body);
            // The OK handler is empty, so pressing it only dismisses the dialog.
            builder.SetPositiveButton("OK", (sender, e) =>
            {
            });
            builder.Show();

        }

        public void ShowCancellableMessage(string title, string body, Action okAction, Action cancelAction)
        {
            if (Context == null)
                return;

            var builder = new AlertDialog.Builder(Context);
            builder.SetTitle(title);
            builder.SetMessage(body);
            builder.SetPositiveButton("OK", (sender, e) =>
            {
                okAction.Invoke();
            });
            builder.SetNegativeButton("Cancel", (sender, e) =>
            {
                cancelAction.Invoke();
            });

            builder.Show();


        }


    }
}
