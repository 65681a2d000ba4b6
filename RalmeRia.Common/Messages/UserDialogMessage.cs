/*
 * Carries a dialog's title, body, OK callback and cancel callback. Title and body are fixed at
 * construction, while either callback can be replaced later or left null.
 */
using System;

namespace RalmeRia.Common.Messages
{
    public class UserDialogMessage
    {
        private string _title;

        public UserDialogMessage(string title, string body, Action okAction, Action cancelAction)
        {
            Title = title;
            Body = body;
            OkAction = okAction;
            CancelAction = cancelAction;
        }
        public Action CancelAction { get; set; }
        public Action OkAction { get; set; }
        public string Body { get; }
        public string Title
        {
            // A null or empty title reads back as "Error", so passing "" yields "Error".
            get => string.IsNullOrEmpty(_title) ? "Error" : _title;
            private set => _title = value;
        }
    }
}
