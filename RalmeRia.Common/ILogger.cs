/*
 * Defines four logging levels, each taking only a message string.
 */
namespace RalmeRia.Common
{
    public interface ILogger
    {
        void Debug(string message);
        void Info(string message);
        void Warn(string message);
        void Error(string message);
    }
}
