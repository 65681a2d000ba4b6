/*
 * Contract pairing a value with one validation rule, a Validate call and error text.
 */
namespace RalmeRia.Helpers.Validation
{
    public interface IValidatableObject<T>
    {
        IValidationRule<T> Validations { get; set; }
        bool Validate();
        T Value { get; set; }
        string Errors { get; set; }
        bool IsValid { get; set; }
    }
}
