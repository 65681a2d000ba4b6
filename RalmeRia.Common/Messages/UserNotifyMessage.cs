/*
 * An immutable notification with a title, a body and a ShowToast flag that defaults to true. A
 * null or empty title reads back as "Error".
 */
namespace RalmeRia.Common.Messages
{
    public class UserNotifyMessage
    {
        private string _title;

        public UserNotifyMessage(string title, string body, bool showToast = true)
        {
            Title = title;
            Body = body;
            ShowToast = showToast;
        }
        public bool ShowToast { get; }
        public string Body { get; }
        public string Title
        {
            get => string.IsNullOrEmpty(_title) ? "Error" : _title;
            private set => _title = value;
        }
    }
}
