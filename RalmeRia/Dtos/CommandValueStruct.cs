/*
 * Converts a 13-byte command value: three floats for value, minimum and maximum at offsets 0, 4
 * and 8, then a flag byte at 12 whose lowest bit sets IsSettable.
 */
using System;
using System.Collections;
using System.Linq;

namespace RalmeRia.Dtos
{
    public struct CommandValueStruct
    {
        public CommandValueStruct(byte[] data)
        {
            if (data.Length != 13)
            {
                throw new ArgumentException($"Unexpeted array size of {data.Length} for struct CommandValue");
            }

            Value = BitConverter.ToSingle(data, 0);
            Min = BitConverter.ToSingle(data, 4);
            Max = BitConverter.ToSingle(data, 8);
            Flags = data[12];

            // BitArray index 0 is the least significant bit, so Flags 0x05 gives IsSettable true
            // and 0x04 gives false.
            var bitArray = new BitArray(new[] {Flags});

            IsSettable = bitArray[0];
        }

        public float Value { get; set; }
        public float Min { get; set; }
        public float Max { get; set; }
        public byte Flags { get; set; }
        public bool IsSettable { get; set; }

        public byte[] ToByteArray()
        {
            var value = BitConverter.GetBytes(Value).ToArray();
            var min = BitConverter.GetBytes(Min).ToArray();
            var max = BitConverter.GetBytes(Max).ToArray();

            // Only Flags is written, so changing IsSettable alone leaves the output unchanged.
            return value.Concat(min).Concat(max).Concat(new[] {Flags}).ToArray();
        }
    }
}
