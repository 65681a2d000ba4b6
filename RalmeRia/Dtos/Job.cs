/*
 * Records one job on a GATT device. The constructor stores the starting counters and the local
 * start time, EndJob stores the final ones, and the getters return the differences as ints.
 */
using System;
using RalmeRia.Ble.Interfaces;

namespace RalmeRia.Dtos
{
    public class Job
    {
        public Job(IBleGattDevice gattDevice, uint timeT0, float powderAmountT0)
        {
            GattDevice = gattDevice;
            TimeT0 = timeT0;
            PowderAmountT0 = powderAmountT0;
            StartTime = DateTime.Now;
        }

        public uint TimeT0 { get; set; }

        public uint TimeT1 { get; set; }

        public float PowderAmountT0 { get; set; }

        public float PowderAmountT1 { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public IBleGattDevice GattDevice { get; }

        public int GetJobTime()
        {
            try
            {
                // When TimeT1 is below TimeT0, including before EndJob while TimeT1 is 0, the
                // result cannot fit an int. For example, T0 100 and T1 40 gives int.MaxValue.
                return Convert.ToInt32(TimeT1 - TimeT0);
            }
            catch (OverflowException)
            {
                return int.MaxValue;
            }
        }

        public int GetJobPowder()
        {
            try
            {
                // Ties round to even (2.5 gives 2), negative results pass through, and
                // out-of-range results give int.MaxValue.
                return Convert.ToInt32(PowderAmountT1 - PowderAmountT0);
            }
            catch (OverflowException)
            {
                return int.MaxValue;
            }
        }

        public void EndJob(uint timeT1, float powderAmountT1)
        {
            TimeT1 = timeT1;
            PowderAmountT1 = powderAmountT1;
            EndTime = DateTime.Now;
        }
    }
}
