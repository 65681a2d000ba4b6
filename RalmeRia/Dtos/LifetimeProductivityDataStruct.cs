/*
 * Parses 12 bytes of lifetime data: accumulated powder as a float, then active and power-on times
 * as unsigned 32-bit values.
 */
using System;

namespace RalmeRia.Dtos
{
    public struct LifetimeProductivityDataStruct
    {
        public LifetimeProductivityDataStruct(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentException("data array is null");
            }

            if (data.Length != 12)
            {
                throw new ArgumentException(
                    $"Unexpeted array size of {data.Length} for struct LifetimeProductivityData");
            }

            AccPowderAmount = BitConverter.ToSingle(data, 0);
            ActiveTime = BitConverter.ToUInt32(data, 4);
            PowerOnTime = BitConverter.ToUInt32(data, 8);
        }

        public float AccPowderAmount { get; set; }
        public uint ActiveTime { get; set; }
        public uint PowerOnTime { get; set; }

        public decimal GetPercentageHours()
        {
            // Gives the active share in percent to one decimal: 45 active over 120 power-on gives
            // 37.5. A PowerOnTime of 0 throws DivideByZeroException.
            return Math.Round((decimal) ActiveTime * 100 / (decimal) PowerOnTime, 1);
        }
    }
}
