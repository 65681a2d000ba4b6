/*
 * Error raised when bonding is rejected, with its message taken from resource strings.
 */
using System;
using static RalmeRia.Ble.Properties.ResourceStrings;

namespace RalmeRia.Ble.Exceptions
{
    public class PairingErrorException : Exception
    {
        internal PairingErrorException() : base(Error_Pairing_Failed)
        {
        }
    }
}
