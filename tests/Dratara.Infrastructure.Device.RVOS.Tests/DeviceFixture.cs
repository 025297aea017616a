using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using RVOSDevice;
using Xunit;

namespace Dratara.Infrastructure.Device.RVOS.Tests
{
    /// <summary>Starts the RVOS device stand-in on 127.0.0.1 with free ports.</summary>
    public sealed class DeviceFixture : IAsyncLifetime
    {
        /// <summary>
        /// The bytes 0x20 to 0x2F; the wrong-key test uses sixteen 1 bytes, which must not match.
        /// </summary>
        public static readonly byte[] Key = Enumerable.Range(0x20, 16).Select(i => (byte)i).ToArray();

        public FtpHost Host { get; private set; }
        public DeviceSettings Settings { get; private set; }

        public static int FreePort(bool udp = false)
        {
            if (udp)
            {
                using var client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)client.Client.LocalEndPoint).Port;
            }
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public async Task InitializeAsync()
        {
            // The single bus module here is the one BusSearchFindsTheModules expects; both ports
            // come from FreePort, the notification port a UDP one.
            Settings = Program.Parse(new[] { "--port", FreePort().ToString(), "--user", "rvos", "--password", "pass", "--key", Convert.ToHexString(Key), "--notify-port", FreePort(true).ToString(), "--bus", "READER:7:2.1" });
            Host = await FtpHost.StartAsync(Settings);
        }

        /// <summary>
        /// A null key means the fixture's key; with authenticate false the caller checks
        /// Authenticate's result itself.
        /// </summary>
        public RVOSDrataraDevice Connect(byte[] key = null, bool authenticate = true)
        {
            var device = new RVOSDrataraDevice("127.0.0.1", Settings.Port, "rvos", "pass", key ?? Key);
            device.Connect();
            if (authenticate) Assert.True(device.Authenticate());
            return device;
        }

        public async Task DisposeAsync() => await Host.DisposeAsync();
    }
}
