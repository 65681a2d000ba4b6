/*
 * Turns log calls into App Center Analytics events, prefixing each message with the application
 * name and a level tag (DEBUG, INFO, WARNING or ERROR). All four methods are virtual, so a
 * subclass can replace any level's handling. Nothing is written to a console or file here.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using RalmeRia.Common;

namespace RalmeRia.Helpers
{
    public class BaseLogger : ILogger
    {
        private const string ApplicationName = AppConstants.AppName;

        public virtual void Debug(string message)
        {
            var logMsg = $"[{ApplicationName} | DEBUG]:\t {message}";
            // The whole formatted text becomes the event name, and no event properties are
            // attached.
            Analytics.TrackEvent(logMsg, null);
        }

        public virtual void Info(string message)
        {
            var logMsg = $"[{ApplicationName} | INFO]:\t {message}";
            Analytics.TrackEvent(logMsg, null);
        }

        public virtual void Warn(string message)
        {
            var logMsg = $"[{ApplicationName} | WARNING]:\t {message}";
            Analytics.TrackEvent(logMsg, null);
        }

        public virtual void Error(string message)
        {
            var logMsg = $"[{ApplicationName} | ERROR]:\t {message}";
            Analytics.TrackEvent(logMsg, null);
        }
    }
}
