/*
 * Wraps one GATT characteristic so that single reads and writes pass through a one-slot semaphore,
 * letting only one of them run at a time, each retried through the shared backoff helper. A stream
 * can also be sent in chunks, with progress reported after each chunk. Notifications are passed
 * through as CharacteristicUpdate objects.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Common.Extensions;
using Plugin.BluetoothLE;

namespace RalmeRia.Ble.WrapperClasses
{
    class BleGattCharacteristic : IBleGattCharacteristic
    {
        private readonly IGattCharacteristic _characteristic;

        public byte[] Value => _characteristic.Value;

        /// <summary>
        /// Taken only by ReadAsync and WriteAsync; the chunked stream write and notifications don't
        /// use it.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public BleGattCharacteristic(IGattCharacteristic characteristic)
        {
            _characteristic = characteristic ?? throw new ArgumentNullException(nameof(characteristic), "Make sure that characteristic exists on the service");
        }

        public async Task<byte[]> ReadAsync()
        {
            try
            {
                await _semaphore.WaitAsync();
                // Fails with a timeout if no result arrives within three seconds.
                return (await _characteristic.Read().RetryWithBackoffStrategy().Timeout(TimeSpan.FromSeconds(3)).ToTask()).Data;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<bool> WriteAsync(byte[] bytes, CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                await _semaphore.WaitAsync();
                await _characteristic.Write(bytes).RetryWithBackoffStrategy().ToTask(cancellationToken);
                return true;
            }
            catch (Exception e)
            {
                // Any failure, including cancellation, is reported as false instead of thrown.
                return false;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public IObservable<BleWriteSegment> Write(Stream stream, int? chunkSize = null, bool writeWithoutResponse = false)
        {
            return Observable.Create<BleWriteSegment>(async (ob, cancellationToken) =>
            {
                var totalLength = Convert.ToInt32(stream.Length);
                // Chunk size defaults to the device MTU size when none is given.
                var bufferSize = chunkSize ?? _characteristic.Service.Device.MtuSize;
                var buffer = new byte[bufferSize];
                var pos = 0;
                var read = 0;

                do
                {
                    read = stream.Read(buffer, 0, buffer.Length);
                    pos += read;

                    if (read == 0)
                    {
                        break;
                    }

                    if (read > 0 && read < buffer.Length)
                    {
                        // The final chunk is usually short and is cut to the bytes actually read;
                        // for example, 45 bytes with size 20 gives chunks of 20, 20 and 5.
                        buffer = buffer.Take(read).ToArray();
                    }

                    // Even when the caller asks for unacknowledged writes, some chunks still go
                    // with response, as decided by CanWriteWithoutResponse.
                    if (writeWithoutResponse && CanWriteWithoutResponse(pos, bufferSize))
                    {
                        await _characteristic.WriteWithoutResponse(buffer).RetryWithBackoffStrategy().ToTask(cancellationToken);
                    }
                    else
                    {
                        await _characteristic.Write(buffer).RetryWithBackoffStrategy().ToTask(cancellationToken);
                    }

                    // pos is the running total sent, so subscribers can compute progress as pos
                    // out of totalLength.
                    var update = new BleWriteSegment(buffer, pos, totalLength);
                    ob.OnNext(update);
                }
                while (!cancellationToken.IsCancellationRequested && read > 0);
                ob.OnCompleted();
            });
        }

        /// <summary>
        /// Each raw notification is wrapped in a CharacteristicUpdate.
        /// </summary>
        public IObservable<ICharacteristicUpdate> RegisterAndNotify()
        {
            return _characteristic
                .RegisterAndNotify()
                .Select(x => new CharacteristicUpdate(x));
        }

        /// <summary>
        /// pos / bufferSize counts whole chunks sent so far. With size 20, pos 200 gives 10, and 10
        /// % 10 is 0, so that chunk is written with response; pos 20 through 180 go without
        /// response when the characteristic supports it.
        /// </summary>
        private bool CanWriteWithoutResponse(int pos, int bufferSize)
        {
            return _characteristic.Properties.HasFlag(CharacteristicProperties.WriteWithoutResponse) && pos / bufferSize % 10 != 0;
        }
    }
}
