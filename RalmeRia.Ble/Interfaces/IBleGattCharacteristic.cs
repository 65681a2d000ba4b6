/*
 * Contract for one GATT characteristic: reading its bytes, writing an array or a stream in chunks,
 * and subscribing to notifications that arrive as ICharacteristicUpdate values.
 */
using Plugin.BluetoothLE;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace RalmeRia.Ble.Interfaces
{
    public interface IBleGattCharacteristic
    {
        byte[] Value { get; }

        Task<byte[]> ReadAsync();
        Task<bool> WriteAsync(byte[] bytes, CancellationToken cancellationToken = default);
        IObservable<BleWriteSegment> Write(Stream stream, int? chunkSize = null, bool writeWithoutResponse = false);
        IObservable<ICharacteristicUpdate> RegisterAndNotify();
    }
}
