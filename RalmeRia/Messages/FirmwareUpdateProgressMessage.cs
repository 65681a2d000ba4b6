/*
 * Holds a numeric firmware update progress value and its display text. Both can be changed after
 * construction.
 */
using System;

namespace RalmeRia.Messages
{
    public class FirmwareUpdateProgressMessage
    {
        public FirmwareUpdateProgressMessage(double progress, string progressText)
        {
            Progress = progress;
            ProgressText = progressText;
        }

        public double Progress { get; set; }
        public string ProgressText { get; set; }
    }
}
