/*
 * One notification, holding the characteristic it came from and its payload bytes.
 */
namespace RalmeRia.Ble.Interfaces
{
    public interface ICharacteristicUpdate
    {
        IBleGattCharacteristic Characteristic { get; }

        byte[] Data { get; }
    }
}
