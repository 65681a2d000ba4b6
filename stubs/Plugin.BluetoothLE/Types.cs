// Stands in for Plugin.BluetoothLE: the enums, small types and interfaces the app uses, and its Extensions.
using System;

namespace Plugin.BluetoothLE
{
    public enum AdapterStatus { PoweredOff, PoweredOn }

    [Flags]
    public enum AdapterFeatures { None = 0, ControlAdapterState = 1, ViewPairedDevices = 2 }

    public enum ConnectionStatus { Disconnected, Connecting, Connected }

    public enum PairingStatus { NotPaired, Paired }

    [Flags]
    public enum CharacteristicProperties { None = 0, Read = 2, WriteWithoutResponse = 4, Write = 8, Notify = 16 }

    public class ConnectionConfig
    {
        public bool AutoConnect { get; set; }
    }

    public class CharacteristicGattResult
    {
        public CharacteristicGattResult(IGattCharacteristic characteristic, byte[] data)
        {
            Characteristic = characteristic;
            Data = data;
        }

        public IGattCharacteristic Characteristic { get; }
        public byte[] Data { get; }
    }

    public class BleWriteSegment
    {
        public BleWriteSegment(byte[] buffer, int position, int totalLength)
        {
            Buffer = buffer;
            Position = position;
            TotalLength = totalLength;
        }

        public byte[] Buffer { get; }
        public int Position { get; }
        public int TotalLength { get; }
    }

    public interface IScanResult
    {
        IDevice Device { get; }
    }

    public interface IDevice
    {
        string Name { get; }
        Guid Uuid { get; }
        int MtuSize { get; }
        ConnectionStatus Status { get; }
        PairingStatus PairingStatus { get; }
        void Connect(ConnectionConfig config);
        void CancelConnection();
        IObservable<ConnectionStatus> WhenStatusChanged();
        IObservable<bool> PairingRequest();
        IObservable<IGattService> DiscoverServices();
    }

    public interface IGattService
    {
        Guid Uuid { get; }
        string Description { get; }
        IDevice Device { get; }
        IObservable<IGattCharacteristic> GetKnownCharacteristics(params Guid[] characteristicIds);
    }

    public interface IGattCharacteristic
    {
        byte[] Value { get; }
        IGattService Service { get; }
        CharacteristicProperties Properties { get; }
        IObservable<CharacteristicGattResult> Read();
        IObservable<CharacteristicGattResult> Write(byte[] value);
        IObservable<CharacteristicGattResult> WriteWithoutResponse(byte[] value);
    }

    public static class Extensions
    {
        public static bool IsConnected(this IDevice device) => device.Status == ConnectionStatus.Connected;

        // The stand-in adapter always offers pairing requests, as Android does.
        public static bool IsPairingAvailable(this IDevice device) => true;

        /// <summary>
        /// This only subscribes to the stub's notifications and enables nothing on the unit. A
        /// characteristic not made by this stub fails the cast. The library first enables
        /// notifications on the device.
        /// </summary>
        public static IObservable<CharacteristicGattResult> RegisterAndNotify(this IGattCharacteristic characteristic) =>
            ((GattCharacteristic)characteristic).WhenNotified();
    }
}
