/*
 * Contract for a discovered GATT service that looks up its characteristics by id, either as a task
 * or as an observable.
 */
using System;
using System.Threading.Tasks;

namespace RalmeRia.Ble.Interfaces
{
    public interface IBleGattService
    {
        Guid Id { get; }
        string Name { get; }

        Task<IBleGattCharacteristic> GetCharacteristicAsync(Guid id);

        IObservable<IBleGattCharacteristic> GetCharacteristic(Guid id);
    }
}
