/*
 * Carries the characteristic an event refers to, exposing it through a settable property.
 */
using RalmeRia.Ble.Interfaces;

namespace RalmeRia.Ble.WrapperClasses
{
    public class BleGattCharacteristicEventArgs
    {
        public BleGattCharacteristicEventArgs(IBleGattCharacteristic characteristic)
        {
            Characteristic = characteristic;
        }

        public IBleGattCharacteristic Characteristic { get; set; }
    }
}
