/*
 * Reads a 5-byte productivity sample: accumulated powder as a float at offset 0 and a duty cycle
 * byte at offset 4; there is no serializer.
 */
using System;

namespace RalmeRia.Dtos
{
    public struct ProductivityDataStruct
    {
        public ProductivityDataStruct(byte[] data)
        {
            if (data.Length != 5)
            {
                throw new ArgumentException($"Unexpeted array size of {data.Length} for struct ProductivityData");
            }

            AccPowderAmount = BitConverter.ToSingle(data, 0);
            DutyCycle = data[4];
        }

        public float AccPowderAmount { get; set; }
        public byte DutyCycle { get; set; }
    }
}
