/*
 * Describes the RVOS device model and turns its connection parameters into a device.
 * RVOSConnectionParameters carries what the connection editor collects and checks it in Validate.
 * The factory casts the parameters back to that type and passes their fields to a new
 * RVOSDrataraDevice, with the key first converted by RVOSAuthentication.StringToByteArray.
 * DeviceInfo is static, so views can read the model name without a factory instance.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Dratara.Infrastructure.Device.RVOS.Frame;

namespace Dratara.Infrastructure.Device.RVOS
{
    /// <summary>
    /// How an RVOS device is reached: its FTP address and port, user and password, and the AES
    /// key as 32 hex digits.
    /// </summary>
    public class RVOSConnectionParameters : IConnectionParameters
    {
        public RVOSConnectionParameters(string address, int port, string user, string password, string key)
        {
            Address = address;
            Port = port;
            User = user;
            Password = password;
            Key = key;
        }

        public CommunicationChannelType Channel => CommunicationChannelType.Ethernet;
        public string Address { get; }
        public int Port { get; }
        public string User { get; }
        public string Password { get; }
        public string Key { get; }

        /// <summary>
        /// Only address, port and key are checked, so user and password may be anything, empty
        /// included. A blank address such as "  " fails, and so does port 0, which the editor
        /// produces from text that isn't a number.
        /// </summary>
        public void Validate()
        {
            if (string.IsNullOrWhiteSpace(Address))
                throw new RVOSDrataraDeviceException("The device's address is empty.");
            if (Port < 1 || Port > 65535)
                throw new RVOSDrataraDeviceException("The port is a number from 1 to 65535.");
            // The pattern takes exactly 32 hex digits in either case, which is 16 bytes. Keys of
            // 31 or 33 digits fail, and so does a "0x" prefix.
            if (Key == null || !Regex.IsMatch(Key, "^[0-9a-fA-F]{32}$"))
                throw new RVOSDrataraDeviceException("The key is 32 hexadecimal digits.");
        }

        /// <summary>
        /// Only address and port go into the text; user, password and key don't.
        /// </summary>
        public override string ToString() => $"{Address}:{Port}";
    }

    public class RVOSDeviceExtendedInfo : IDrataraDeviceExtendedInfo
    {
        public string Name => "RVOS";
        public string FullName => "RVOS v1.x";
        public string FirmwareVersion => "1.x";
        public IEnumerable<CommunicationChannelType> SupportedCommunicationChannels => new[] { CommunicationChannelType.Ethernet };
    }

    /// <summary>Makes RVOS devices from their connection parameters.</summary>
    public class RVOSDrataraDeviceFactory : IDrataraDeviceFactory
    {
        public static readonly IDrataraDeviceExtendedInfo DeviceInfo = new RVOSDeviceExtendedInfo();

        public IDrataraDeviceExtendedInfo Info => DeviceInfo;

        public IDrataraDevice Make(IConnectionParameters connectionParameters)
        {
            // Parameters of any other type throw InvalidCastException here. Validate is not
            // called, so the caller must run it first.
            var parameters = (RVOSConnectionParameters)connectionParameters;
            return new RVOSDrataraDevice(parameters.Address, parameters.Port, parameters.User, parameters.Password, RVOSAuthentication.StringToByteArray(parameters.Key));
        }
    }
}
