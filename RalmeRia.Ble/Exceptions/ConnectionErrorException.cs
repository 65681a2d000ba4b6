/*
 * Error raised when a connection attempt fails, with its message taken from resource strings.
 */
using System;
using static RalmeRia.Ble.Properties.ResourceStrings;

namespace RalmeRia.Ble.Exceptions
{
    public class ConnectionErrorException : Exception
    {
        internal ConnectionErrorException() : base(Error_Connection_Failed)
        {
        }
    }
}
