// Stands in for Plugin.BluetoothLE's CrossBleAdapter and adapter: the units come from a JSON file,
// named by RALMERIA_BLE_UNITS or else units.json beside this assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Plugin.BluetoothLE
{
    public static class CrossBleAdapter
    {
        private static readonly object Gate = new object();
        private static Adapter _current;

        public static Adapter Current
        {
            get
            {
                lock (Gate)
                {
                    return _current ?? (_current = Adapter.Load(Environment.GetEnvironmentVariable("RALMERIA_BLE_UNITS")
                        ?? Path.Combine(Path.GetDirectoryName(typeof(Adapter).Assembly.Location), "units.json")));
                }
            }
        }

        /// <summary>Drops the loaded units, so the next use reads the file again.</summary>
        public static void Reset()
        {
            lock (Gate) _current = null;
        }
    }

    public class Adapter
    {
        private readonly List<Device> _devices;
        private readonly string _path;

        private Adapter(UnitsFile file, string path)
        {
            Status = file.Adapter.Status;
            Features = file.Adapter.Features;
            _path = path;
            _devices = file.Units.Select(u => new Device(u, file.Services, KeepBond)).ToList();
        }

        internal static Adapter Load(string path) => new Adapter(JsonConvert.DeserializeObject<UnitsFile>(File.ReadAllText(path)), path);

        /// <summary>A new bond outlasts the process, as the OS keeps it: it is written back to the units file.</summary>
        private void KeepBond(Guid id)
        {
            lock (_devices)
            {
                var file = JObject.Parse(File.ReadAllText(_path));
                file["units"].First(u => (Guid)u["id"] == id)["bonded"] = true;
                File.WriteAllText(_path, file.ToString());
            }
        }

        public AdapterStatus Status { get; private set; }
        public AdapterFeatures Features { get; }

        public void SetAdapterState(bool enable)
        {
            if (Features.HasFlag(AdapterFeatures.ControlAdapterState))
                Status = enable ? AdapterStatus.PoweredOn : AdapterStatus.PoweredOff;
        }

        /// <summary>Every unit in range advertises once; the scan runs until unsubscribed.</summary>
        public IObservable<IScanResult> Scan() =>
            _devices.Select(d => (IScanResult)new ScanResult(d)).ToObservable().Concat(Observable.Never<IScanResult>());

        public IObservable<IEnumerable<IDevice>> GetConnectedDevices() =>
            Observable.Defer(() => Observable.Return(_devices.Where(d => d.Status == ConnectionStatus.Connected).ToList<IDevice>()));

        public IObservable<IEnumerable<IDevice>> GetPairedDevices() =>
            Observable.Defer(() => Observable.Return(_devices.Where(d => d.Bonded).ToList<IDevice>()));

        private class ScanResult : IScanResult
        {
            public ScanResult(IDevice device) => Device = device;
            public IDevice Device { get; }
        }
    }

    internal class UnitsFile
    {
        public AdapterDef Adapter { get; set; }
        public List<ServiceDef> Services { get; set; }
        public List<UnitDef> Units { get; set; }
    }

    internal class AdapterDef
    {
        public AdapterStatus Status { get; set; }
        public AdapterFeatures Features { get; set; }
    }

    internal class ServiceDef
    {
        public Guid Uuid { get; set; }
        public string Description { get; set; }
        public List<CharacteristicDef> Characteristics { get; set; }
    }

    internal class CharacteristicDef
    {
        public Guid Uuid { get; set; }
        public CharacteristicProperties Properties { get; set; } = CharacteristicProperties.Read | CharacteristicProperties.Write;
        public string Value { get; set; }
    }

    /// <summary>A unit: Values overrides the start value (hex) of a characteristic of the shared services;
    /// FirmwareResponses sets the answer of the firmware service to a command code.</summary>
    internal class UnitDef
    {
        public string Name { get; set; }
        public Guid Id { get; set; }
        public bool Bonded { get; set; }
        public bool AcceptsPairing { get; set; }
        public bool Connected { get; set; }
        public Dictionary<Guid, string> Values { get; set; } = new Dictionary<Guid, string>();
        public Dictionary<byte, int> FirmwareResponses { get; set; } = new Dictionary<byte, int>();
    }
}
