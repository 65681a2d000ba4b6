/*
 * Message with no fields; its type alone is the information passed.
 */
namespace RalmeRia.Messages
{
    public class NorvedexContactChangedMessage
    {
        public NorvedexContactChangedMessage()
        {
        }
    }
}
