/*
 * Turns a nonzero firmware command response into an exception whose message is a localized
 * resource string chosen by the code.
 */
using System;

namespace RalmeRia.Exceptions
{
    [Serializable]
    internal class FirmwareUpdateFailedException : Exception
    {
        public FirmwareUpdateFailedException(int? commandResponse) : base(GetMessageForCommandResponse(commandResponse))
        {
        }

        private static string GetMessageForCommandResponse(int? commandResponse)
        {
            // Because this runs inside the constructor chain, constructing the exception with 0
            // throws ArgumentOutOfRangeException instead.
            if (commandResponse == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(commandResponse),
                    "A Response Code of 0 means that the command was successful. Therefore no Exception should be thrown!");
            }

            switch (commandResponse)
            {
                case -2: return Properties.AppResourceStrings.Error_Firmware_Update_Unknown_Command;
                case -3: return Properties.AppResourceStrings.Error_Firmware_Update_Invalid_Command_Argument;
                case -4: return Properties.AppResourceStrings.Error_Firmware_Update_File_Operation_Failed;
                case -5: return Properties.AppResourceStrings.Error_Firmware_Update_Image_Invalid;
                case -6: return Properties.AppResourceStrings.Error_Firmware_Update_Image_Corrupted;
                // Null and any unlisted code, such as -1 or 5, get the general message.
                default: return Properties.AppResourceStrings.Error_Firmware_Update_General;
            }
        }
    }
}
