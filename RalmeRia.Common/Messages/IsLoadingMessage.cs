/*
 * An immutable message carrying one flag, set in the constructor.
 */
namespace RalmeRia.Common.Messages
{
    public class IsLoadingMessage
    {
        public IsLoadingMessage(bool isLoading)
        {
            IsLoading = isLoading;
        }
        public bool IsLoading { get; }
    }
}
