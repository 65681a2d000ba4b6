/*
 * Holds string keys for passing a message's title, body and details text.
 */
namespace RalmeRia.Droid
{
    public static class AndroidAppConstants
    {
        public const string MESSAGE_TITLE_TEXT = "MessageTitleText";
        public const string MESSAGE_BODY_TEXT = "MessageBodyText";
        public const string MESSAGE_DETAILS_TEXT = "MessageDetailsText";
    }
}
