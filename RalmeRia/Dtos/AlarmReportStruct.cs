/*
 * Converts an 8-byte alarm report to and from its fields: a 16-bit code, a 16-bit channel value
 * and a 32-bit reason, in BitConverter's host byte order.
 */
using System;
using System.Linq;

namespace RalmeRia.Dtos
{
    public struct AlarmReportStruct
    {
        public AlarmReportStruct(byte[] data)
        {
            if (data.Length != 8)
            {
                throw new ArgumentException($"Unexpeted array size of {data.Length} for struct AlarmReportStruct");
            }

            Code = BitConverter.ToUInt16(data, 0);
            AffectedChannels = BitConverter.ToUInt16(data, 2);
            Reason = BitConverter.ToUInt32(data, 4);
        }

        public ushort Code { get; set; }
        public ushort AffectedChannels { get; set; }
        public uint Reason { get; set; }

        public byte[] ToByteArray()
        {
            var code = BitConverter.GetBytes(Code).ToArray();
            var affectedChannels = BitConverter.GetBytes(AffectedChannels).ToArray();
            var reason = BitConverter.GetBytes(Reason).ToArray();

            // Writes the fields at the offsets the constructor reads (0, 2, 4), so a struct built
            // from this output equals the original.
            return code.Concat(affectedChannels).Concat(reason).ToArray();
        }
    }
}
