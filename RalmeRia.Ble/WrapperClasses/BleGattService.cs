/*
 * Wraps a platform GATT service, exposing its id and description and turning its characteristics
 * into BleGattCharacteristic wrappers.
 */
using RalmeRia.Ble.Interfaces;
using Plugin.BluetoothLE;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace RalmeRia.Ble.WrapperClasses
{
    internal class BleGattService : IBleGattService
    {
        private readonly IGattService _service;

        public BleGattService(IGattService service) =>
            _service = service ?? throw new ArgumentNullException(nameof(service));

        public Guid Id => _service.Uuid;

        public string Name => _service.Description;

        /// <summary>
        /// FirstOrDefaultAsync gives null, rather than throwing, when the service has no known
        /// characteristic with that id.
        /// </summary>
        public async Task<IBleGattCharacteristic> GetCharacteristicAsync(Guid id) =>
            await GetCharacteristic(id).FirstOrDefaultAsync();

        public IObservable<IBleGattCharacteristic> GetCharacteristic(Guid id) =>
            _service
                .GetKnownCharacteristics(id)
                .Select(x => new BleGattCharacteristic(x));
    }
}
