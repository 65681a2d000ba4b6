/*
 * Message class with no fields, so an instance carries nothing beyond its type.
 */
namespace RalmeRia.Ble.Messages
{
    public class RefreshMessage
    {
        public RefreshMessage() { }
        
    }
}
