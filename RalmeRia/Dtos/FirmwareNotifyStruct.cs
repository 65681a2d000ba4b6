/*
 * Reads a 5-byte firmware notification: a command code byte followed by a 32-bit response in host
 * byte order.
 */
using System;
using System.Linq;

namespace RalmeRia.Dtos
{
    public struct FirmwareNotifyStruct
    {
        public byte CmdCode { get; }
        public int? CmdResp { get; }

        public FirmwareNotifyStruct(byte[] data)
        {
            if (data.Length != 5)
            {
                throw new ArgumentException($"Unexpeted array size of {data.Length} for struct FirmwareNotifyStruct");
            }

            CmdCode = data[0];
            CmdResp = BitConverter.ToInt32(data, 1);
        }

        public byte[] ToByteArray()
        {
            // A null response emits only the code byte; parsed instances always carry a response
            // and give 5 bytes.
            return new[] {CmdCode}.Concat(CmdResp != null ? BitConverter.GetBytes((int) CmdResp) : new byte[0])
                .ToArray();
        }
    }
}
