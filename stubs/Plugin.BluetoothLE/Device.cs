// Stands in for Plugin.BluetoothLE's device, GATT service and characteristic: a unit held in memory,
// with the firmware update service (f000) answering its commands and the maintenance counters (0706) reset as written.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace Plugin.BluetoothLE
{
    internal class Device : IDevice
    {
        private static readonly Guid FirmwareCommand = Guid.Parse("2f6e3968-f001-4994-9098-6e9245699fb3");
        private static readonly Guid FirmwareData = Guid.Parse("2f6e3968-f002-4994-9098-6e9245699fb3");
        private static readonly Guid MaintenanceCounters = Guid.Parse("2f6e3968-0706-4994-9098-6e9245699fb3");

        private readonly UnitDef _unit;
        private readonly Action<Guid> _keepBond;
        private readonly BehaviorSubject<ConnectionStatus> _status;
        private readonly List<GattService> _services;
        private int _imageBytes;

        public Device(UnitDef unit, IEnumerable<ServiceDef> services, Action<Guid> keepBond)
        {
            _unit = unit;
            _keepBond = keepBond;
            Bonded = unit.Bonded;
            _status = new BehaviorSubject<ConnectionStatus>(unit.Connected ? ConnectionStatus.Connected : ConnectionStatus.Disconnected);
            _services = services.Select(s => new GattService(this, s, unit.Values)).ToList();
        }

        public bool Bonded { get; private set; }
        public string Name => _unit.Name;
        public Guid Uuid => _unit.Id;
        public int MtuSize => 20;
        public ConnectionStatus Status => _status.Value;
        public PairingStatus PairingStatus => Bonded ? PairingStatus.Paired : PairingStatus.NotPaired;

        /// <summary>Connects after a moment; a unit without a bond that refuses pairing drops the link at once.</summary>
        public void Connect(ConnectionConfig config)
        {
            // The config is ignored, AutoConnect included; the library passes AutoConnect on to
            // the platform's connect call.
            if (Status != ConnectionStatus.Disconnected) return;
            _status.OnNext(ConnectionStatus.Connecting);
            Task.Run(async () =>
            {
                await Task.Delay(100);
                _status.OnNext(ConnectionStatus.Connected);
                // The link stays up only if Bond succeeds. A unit with no bond that refuses
                // pairing connects, then drops about 100 ms later.
                if (Bond())
                    return;
                await Task.Delay(100);
                _status.OnNext(ConnectionStatus.Disconnected);
            });
        }

        public void CancelConnection()
        {
            if (Status != ConnectionStatus.Disconnected) _status.OnNext(ConnectionStatus.Disconnected);
        }

        public IObservable<ConnectionStatus> WhenStatusChanged() => _status.AsObservable();

        public IObservable<bool> PairingRequest() => Observable.Start(Bond);

        /// <summary>A unit that accepts pairing is bonded, and the bond is kept as the OS keeps it.</summary>
        private bool Bond()
        {
            if (!Bonded && _unit.AcceptsPairing)
            {
                Bonded = true;
                _keepBond(Uuid);
            }
            return Bonded;
        }

        public IObservable<IGattService> DiscoverServices() => Observable.Defer(() => Status == ConnectionStatus.Connected
            ? _services.ToObservable<IGattService>()
            : Observable.Throw<IGattService>(new InvalidOperationException($"{Name} is not connected")));

        /// <summary>Returns the value the characteristic holds after the write.</summary>
        internal byte[] OnWritten(GattCharacteristic characteristic, byte[] old, byte[] data)
        {
            // The four maintenance counters: a counter written as 0 is reset, any other keeps its time.
            if (characteristic.Uuid == MaintenanceCounters && data.Length == 16 && old.Length == 16)
                return Enumerable.Range(0, 16).Select(i => BitConverter.ToUInt32(data, i / 4 * 4) == 0 ? (byte)0 : old[i]).ToArray();
            if (characteristic.Uuid == FirmwareData)
            {
                _imageBytes += data.Length;
            }
            else if (characteristic.Uuid == FirmwareCommand && data.Length == 5)
            {
                // Command 0x01 restarts the count of image bytes. A code with no configured answer
                // gets that count for 0x03 and 0 for anything else. For example, after 0x01 and
                // two 20-byte data writes, a 0x03 command notifies 03 28 00 00 00.
                if (data[0] == 0x01) _imageBytes = 0;
                if (!_unit.FirmwareResponses.TryGetValue(data[0], out var response))
                    response = data[0] == 0x03 ? _imageBytes : 0;
                characteristic.Notify(new[] { data[0] }.Concat(BitConverter.GetBytes(response)).ToArray());
            }
            return data;
        }
    }

    internal class GattService : IGattService
    {
        private readonly List<GattCharacteristic> _characteristics;

        public GattService(Device device, ServiceDef service, IDictionary<Guid, string> values)
        {
            Device = device;
            Uuid = service.Uuid;
            Description = service.Description;
            _characteristics = service.Characteristics.Select(c => new GattCharacteristic(this, device, c.Uuid, c.Properties,
                FromHex(values.TryGetValue(c.Uuid, out var value) ? value : c.Value))).ToList();
        }

        public Guid Uuid { get; }
        public string Description { get; }
        public IDevice Device { get; }

        public IObservable<IGattCharacteristic> GetKnownCharacteristics(params Guid[] characteristicIds) =>
            _characteristics.Where(c => characteristicIds.Contains(c.Uuid)).ToObservable<IGattCharacteristic>();

        private static byte[] FromHex(string hex)
        {
            hex = (hex ?? "").Replace(" ", "");
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }
    }

    internal class GattCharacteristic : IGattCharacteristic
    {
        private readonly Device _device;
        private readonly Subject<CharacteristicGattResult> _notifications = new Subject<CharacteristicGattResult>();
        private byte[] _value;

        public GattCharacteristic(IGattService service, Device device, Guid uuid, CharacteristicProperties properties, byte[] value)
        {
            Service = service;
            _device = device;
            Uuid = uuid;
            Properties = properties;
            _value = value;
        }

        public Guid Uuid { get; }
        public IGattService Service { get; }
        public CharacteristicProperties Properties { get; }
        public byte[] Value => _value;

        public IObservable<CharacteristicGattResult> Read() => Observable.Start(() => new CharacteristicGattResult(this, _value.ToArray()));

        public IObservable<CharacteristicGattResult> Write(byte[] value) => Observable.Start(() =>
        {
            lock (_device)
            {
                // The stored value is what OnWritten returns, not the bytes sent, and the result
                // below still carries the bytes sent. For the maintenance counters the two can
                // differ.
                _value = _device.OnWritten(this, _value, value.ToArray());
            }
            return new CharacteristicGattResult(this, value);
        });

        public IObservable<CharacteristicGattResult> WriteWithoutResponse(byte[] value) => Write(value);

        internal IObservable<CharacteristicGattResult> WhenNotified() => _notifications.AsObservable();

        /// <summary>The unit answers a moment after the write, as over the air.</summary>
        internal void Notify(byte[] data) => Task.Run(async () =>
        {
            await Task.Delay(10);
            _value = data;
            _notifications.OnNext(new CharacteristicGattResult(this, data));
        });
    }
}
