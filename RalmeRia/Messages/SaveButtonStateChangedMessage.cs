/*
 * Carries one flag, IsEnabled, set by the constructor and writable afterwards.
 */
namespace RalmeRia.Messages
{
    public class SaveButtonStateChangedMessage
    {
        public SaveButtonStateChangedMessage(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }

        public bool IsEnabled { get; set; }
    }
}
