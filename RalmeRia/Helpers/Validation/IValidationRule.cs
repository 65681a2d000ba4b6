/*
 * Contract for a single rule: a boolean Check plus a message.
 */
namespace RalmeRia.Helpers.Validation
{
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }
        bool Check(T value);
    }
}
