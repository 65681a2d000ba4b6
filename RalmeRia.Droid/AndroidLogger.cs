/*
 * Sends the app's log messages to the Android log under the AppConstants.AppName tag, prefixing
 * each with its level name and a tab. Warn and Error first pass the message to the BaseLogger
 * implementation, then write it here.
 */
using Android.Util;
using RalmeRia.Common;
using RalmeRia.Helpers;

namespace RalmeRia.Droid
{
    public class AndroidLogger : BaseLogger
    {
        public override void Debug(string message)
        {
            string formattedMessage = $"DEBUG:\t {message}";
            Log.Debug(
                tag: AppConstants.AppName,
                msg: formattedMessage);
        }

        public override void Info(string message)
        {
            string formattedMessage = $"INFO:\t {message}";
            // All four levels write at Android debug priority, so only the text prefix tells them
            // apart when filtering the log.
            Log.Debug(
                tag: AppConstants.AppName,
                msg: formattedMessage);
        }

        public override void Warn(string message)
        {
            base.Warn(message);
            string formattedMessage = $"WARN:\t {message}";
            Log.Debug(
                tag: AppConstants.AppName,
                msg: formattedMessage);
        }

        public override void Error(string message)
        {
            base.Error(message);
            string formattedMessage = $"ERROR:\t {message}";
            Log.Debug(
                tag: AppConstants.AppName,
                msg: formattedMessage);
        }
    }
}
