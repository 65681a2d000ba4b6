/*
 * Contract exposing a single method that returns the version as a string.
 */
namespace RalmeRia.Services
{
    public interface IVersionService
    {
        string GetVersion();
    }
}
