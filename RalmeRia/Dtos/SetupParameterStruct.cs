/*
 * Converts a 7-byte setup parameter: 16-bit value, minimum and maximum at offsets 0, 2 and 4, then
 * a flag byte whose lowest bit sets IsSettable.
 */
using System;
using System.Collections;
using System.Linq;

namespace RalmeRia.Dtos
{
    public struct SetupParameterStruct
    {
        public SetupParameterStruct(byte[] data)
        {
            if (data.Length != 7)
            {
                throw new ArgumentException($"Unexpeted array size of {data.Length} for struct SetupParameterStruct");
            }

            Value = BitConverter.ToUInt16(data, 0);
            Min = BitConverter.ToUInt16(data, 2);
            Max = BitConverter.ToUInt16(data, 4);
            Flags = data[6];

            // Flags 0x03 gives IsSettable true and 0x02 gives false, since BitArray index 0 is the
            // lowest bit.
            var bitArray = new BitArray(new[] {Flags});

            IsSettable = bitArray[0];
        }

        public ushort Value { get; set; }
        public ushort Min { get; set; }
        public ushort Max { get; set; }
        public byte Flags { get; set; }
        public bool IsSettable { get; set; }

        public byte[] ToByteArray()
        {
            var value = BitConverter.GetBytes(Value).ToArray();
            var min = BitConverter.GetBytes(Min).ToArray();
            var max = BitConverter.GetBytes(Max).ToArray();

            // IsSettable is not written; the 7-byte output follows Flags only.
            return value.Concat(min).Concat(max).Concat(new[] {Flags}).ToArray();
        }
    }
}
