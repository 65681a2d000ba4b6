/*
 * Converts four unsigned 32-bit maintenance counters to and from a 16-byte buffer, reading and
 * writing them in the same order: injector sleeve, gun nozzle, electrode holder, powder hose.
 */
using System;
using System.Linq;

namespace RalmeRia.Dtos
{
    public struct MaintenanceCountersStruct
    {
        public MaintenanceCountersStruct(byte[] data)
        {
            // Any other length, including an empty array, throws ArgumentException; a null array
            // fails earlier, on Length.
            if (data.Length != 16)
            {
                throw new ArgumentException(
                    $"Unexpeted array size of {data.Length} for struct MaintenanceCountersStruct");
            }

            InjectorInsertSleeveElapsedTime = BitConverter.ToUInt32(data, 0);
            GunNozzleElapsedTime = BitConverter.ToUInt32(data, 4);
            GunElectrodeHolderElapsedTime = BitConverter.ToUInt32(data, 8);
            PowderHoseElapsedTime = BitConverter.ToUInt32(data, 12);
        }

        public uint InjectorInsertSleeveElapsedTime { get; set; }
        public uint GunNozzleElapsedTime { get; set; }
        public uint GunElectrodeHolderElapsedTime { get; set; }
        public uint PowderHoseElapsedTime { get; set; }

        public byte[] ToByteArray()
        {
            var injectorInsertSleeve = BitConverter.GetBytes(InjectorInsertSleeveElapsedTime).ToArray();
            var gunNozzle = BitConverter.GetBytes(GunNozzleElapsedTime).ToArray();
            var gunElectrodeHolder = BitConverter.GetBytes(GunElectrodeHolderElapsedTime).ToArray();
            var powderHose = BitConverter.GetBytes(PowderHoseElapsedTime).ToArray();

            // The concatenation order must match the constructor offsets 0, 4, 8 and 12, or a
            // round trip swaps counters.
            return injectorInsertSleeve.Concat(gunNozzle).Concat(gunElectrodeHolder).Concat(powderHose).ToArray();
        }
    }
}
