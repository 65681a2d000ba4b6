/*
 * Turns a platform notification result into a wrapped characteristic and its payload.
 */
using RalmeRia.Ble.Interfaces;
using Plugin.BluetoothLE;
using System.Linq;

namespace RalmeRia.Ble.WrapperClasses
{
    internal class CharacteristicUpdate : ICharacteristicUpdate
    {
        public CharacteristicUpdate(CharacteristicGattResult result)
        {
            Characteristic = new BleGattCharacteristic(result.Characteristic);
            // ToArray copies the bytes, so Data is a separate array from the result's data.
            Data = result.Data.ToArray();
        }

        public IBleGattCharacteristic Characteristic { get; }

        public byte[] Data { get; }
    }
}
