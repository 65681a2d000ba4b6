/*
 * Holds a program number and its maximum as two bytes, read in that order and written back by
 * ToByteArray the same way, so byte 0 is Nr and byte 1 is Max.
 */
using System;

namespace RalmeRia.Dtos
{
    public struct ProgramNumberStruct
    {
        public ProgramNumberStruct(byte[] data)
        {
            if (data.Length != 2)
            {
                throw new ArgumentException($"Unexpeted array size of {data.Length} for struct ProgramNumber");
            }

            Nr = data[0];
            Max = data[1];
        }

        public byte Nr { get; set; }
        public byte Max { get; set; }

        public byte[] ToByteArray()
        {
            return new[] {Nr, Max};
        }
    }
}
