using System;
using System.Collections.Generic;
using System.Linq;

namespace Dratara.Infrastructure.Device
{
    public enum CommunicationChannelType : byte
    {
        /// <summary>No device is reached; the model is worked with offline (demo).</summary>
        Offline = 0,
        Ethernet = 1,
        RsInterface = 2
    }

    /// <summary>How a device is reached; Validate throws when the values can't be used.</summary>
    public interface IConnectionParameters
    {
        CommunicationChannelType Channel { get; }

        void Validate();
    }

    /// <summary>The configuration a device keeps.</summary>
    public interface IConfiguration
    {
    }

    public interface IDrataraDevice
    {
        string FullName { get; }

        IConnectionParameters ConnectionParameters { get; }

        string GetSygnature();

        bool IsOpen();

        bool Connect();

        void Disconnect();

        /// <summary>Reads the device's configuration, authenticating first where the device asks it.</summary>
        IConfiguration ReadConfiguration();

        bool SendFirmware(byte[] firmwareBytes);
    }

    /// <summary>A device model as the selector offers it.</summary>
    public interface IDrataraDeviceExtendedInfo
    {
        string Name { get; }

        string FullName { get; }

        string FirmwareVersion { get; }

        IEnumerable<CommunicationChannelType> SupportedCommunicationChannels { get; }
    }

    public interface IDrataraDeviceFactory
    {
        IDrataraDeviceExtendedInfo Info { get; }

        IDrataraDevice Make(IConnectionParameters connectionParameters);
    }

    /// <summary>The device factories the program registered, by the full name of their model.</summary>
    public class DrataraDeviceFactories
    {
        private readonly List<IDrataraDeviceFactory> _factories = new List<IDrataraDeviceFactory>();

        public static DrataraDeviceFactories Instance { get; } = new DrataraDeviceFactories();

        public void Register(IDrataraDeviceFactory factory)
        {
            lock (_factories)
            {
                _factories.RemoveAll(f => f.Info.FullName == factory.Info.FullName);
                _factories.Add(factory);
            }
        }

        public IDrataraDeviceExtendedInfo[] GetDevicesInfo()
        {
            lock (_factories) return _factories.Select(f => f.Info).ToArray();
        }

        public IDrataraDeviceFactory GetFactory(string fullName)
        {
            lock (_factories)
                return _factories.FirstOrDefault(f => f.Info.FullName == fullName)
                       ?? throw new KeyNotFoundException($"No device factory for '{fullName}'.");
        }
    }

    /// <summary>The device the program works with now.</summary>
    public class CurrentConnection
    {
        public static CurrentConnection Instance { get; } = new CurrentConnection();

        public event EventHandler ConnectionClosed;

        public IDrataraDevice CurrentDevice { get; private set; }

        public void SetCurrentDevice(IDrataraDevice device)
        {
            CurrentDevice = device;
        }

        public bool IsDemoConnection()
        {
            return CurrentDevice?.ConnectionParameters?.Channel == CommunicationChannelType.Offline;
        }

        /// <summary>Disconnects the current device, if any, forgets it and raises ConnectionClosed.</summary>
        public void CloseConnection()
        {
            var device = CurrentDevice;
            if (device == null) return;

            CurrentDevice = null;
            try
            {
                if (device.IsOpen()) device.Disconnect();
            }
            finally
            {
                ConnectionClosed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
