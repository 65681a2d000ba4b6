/*
 * Builds firmware commands made of a code byte plus an optional 32-bit argument, from the preset
 * properties, from explicit values or from a 5-byte buffer, and serializes them back to bytes.
 */
using System;
using System.Linq;

namespace RalmeRia.Dtos
{
    public struct FirmwareWriteStruct
    {
        public byte CmdCode { get; }
        public int? CmdArg { get; }

        public static FirmwareWriteStruct StartUpdateCmd => new FirmwareWriteStruct(0x01, 0);
        public static FirmwareWriteStruct ValidateHeaderCmd => new FirmwareWriteStruct(0x02, 0);
        /// <summary>
        /// Shares code 0x02 with ValidateHeaderCmd; only the argument, 1 instead of 0, tells them
        /// apart.
        /// </summary>
        public static FirmwareWriteStruct ValidateDataCmd => new FirmwareWriteStruct(0x02, 1);
        public static FirmwareWriteStruct ReadPositionCmd => new FirmwareWriteStruct(0x03, 0);
        public static FirmwareWriteStruct RebootCmd => new FirmwareWriteStruct(0x04, 0);

        public FirmwareWriteStruct(byte cmdCode, int? cmdArg)
        {
            CmdCode = cmdCode;
            CmdArg = cmdArg;
        }

        public FirmwareWriteStruct(byte[] data)
        {
            if (data.Length != 5)
            {
                throw new ArgumentException($"Unexpeted array size of {data.Length} for struct FirmwareWriteStruct");
            }

            CmdCode = data[0];
            CmdArg = BitConverter.ToInt32(data, 1);
        }

        public byte[] ToByteArray()
        {
            // A non-null argument adds four bytes, so ValidateDataCmd becomes 02 01 00 00 00 on a
            // little-endian host; a null argument sends the code alone.
            return new[] {CmdCode}.Concat(CmdArg != null ? BitConverter.GetBytes((int) CmdArg) : new byte[0])
                .ToArray();
        }
    }
}
