/*
 * Tests server-side parts of the virtual controller on the loopback interface: the MC16 UDP
 * access-notification process, the card reader MQTT server started from settings, and the Unity
 * extension's registrations. Settings writes a temporary appSettings file that
 * SettingsConfigurationManager reads. MemoryLogger gives each test its own NLog factory, whose
 * memory target records "level|message" lines that the assertions match by prefix.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Dratara.Infrastructure.Communication.DeviceBus;
using Dratara.Infrastructure.Communication.DeviceBus.Objects;
using Dratara.Infrastructure.Communication.Epso;
using Dratara.Infrastructure.Communication.Mqtt.Server;
using Dratara.Infrastructure.Communication.MC16.Notification;
using Dratara.Infrastructure.Configuration.Core;
using Dratara.Infrastructure.VirtualController.Elevator.CallInterface;
using Dratara.Infrastructure.VirtualController.Racs4Mqtt.Command;
using Dratara.Infrastructure.VirtualController.Racs4Mqtt.Control;
using Dratara.Infrastructure.VirtualController.Racs4Mqtt.Cov;
using Dratara.Infrastructure.VirtualController.Racs4Mqtt.Heartbeat;
using NLog;
using NLog.Targets;
using Unity;
using Xunit;

namespace Dratara.Infrastructure.VirtualController.Tests
{
    public class ServerPartsTests
    {
        /// <summary>
        /// Binding to port 0 lets the OS choose a free port; the socket is closed on return so the
        /// caller can bind it.
        /// </summary>
        private static int FreePort(SocketType type = SocketType.Stream)
        {
            using var socket = new Socket(AddressFamily.InterNetwork, type, type == SocketType.Stream ? ProtocolType.Tcp : ProtocolType.Udp);
            socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            return ((IPEndPoint)socket.LocalEndPoint).Port;
        }

        private static IConfigurationManager Settings(string address, string port, string notificationPort)
        {
            // A null address leaves the address key out of the file.
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "<configuration><appSettings>" +
                (address == null ? "" : $"<add key=\"KoneIntegrationCardReadProcessAddress\" value=\"{address}\" />") +
                $"<add key=\"KoneIntegrationCardReadProcessPort\" value=\"{port}\" />" +
                $"<add key=\"MC16NotificationPort\" value=\"{notificationPort}\" /></appSettings></configuration>");
            return new SettingsConfigurationManager(path);
        }

        private static (Logger Logger, MemoryTarget Memory) MemoryLogger(string name)
        {
            // A private LogFactory keeps these records apart from the global NLog configuration
            // and from other tests.
            var memory = new MemoryTarget { Layout = "${level}|${message}" };
            var factory = new LogFactory();
            factory.Setup().LoadConfiguration(c => c.ForLogger().FilterMinLevel(LogLevel.Trace).WriteTo(memory));
            return (factory.GetLogger(name), memory);
        }

        /// <summary>
        /// The logs report tti as the transaction id and retransmission as the retransmission
        /// number.
        /// </summary>
        private static void Send(UdpClient udp, int port, int tti, long eventTag, int retransmission)
        {
            var datagram = Encoding.UTF8.GetBytes($"{{\"type\":\"access\",\"tti\":{tti},\"retransmission\":{retransmission},\"eventTag\":{eventTag},\"pointId\":3,\"credentialId\":1001,\"granted\":true,\"unknownCredential\":false}}");
            udp.Send(datagram, datagram.Length, "127.0.0.1", port);
        }

        [Fact]
        public async Task AccessNotificationsAreRaisedOnceAndDuplicatesDropped()
        {
            var port = FreePort(SocketType.Dgram);
            var (logger, memory) = MemoryLogger("mc16");
            // The process reads its UDP port from the MC16NotificationPort key; the card reader
            // values don't matter here.
            var process = new MC16NotificationChannelAccessNotificationProcess(new NotificationChannelClient(), "MC16NotificationPort", Settings("127.0.0.1", "1", port.ToString()), logger);
            var raised = new ConcurrentQueue<AccessData>();
            process.AccessDataAsync += e =>
            {
                // Records every raised notification so the test can count them and inspect the
                // first.
                raised.Enqueue(e.Data);
                // A failing subscriber is logged; the process keeps handling notifications.
                return raised.Count == 1 ? Task.FromException(new InvalidOperationException("subscriber failed")) : Task.CompletedTask;
            };
            // Not awaited; the test polls for results instead.
            process.StartAsync();

            using (var device = new UdpClient())
            {
                // Event 7 is sent twice, the second time as retransmission 1, then event 8 with
                // the same tti.
                Send(device, port, 1, 7, 0);
                Send(device, port, 1, 7, 1);
                Send(device, port, 1, 8, 0);
            }
            // Polls up to 50 times at 100 ms, about five seconds, until two notifications and the
            // duplicate warning are seen.
            for (var i = 0; i < 50 && (raised.Count < 2 || !memory.Logs.Any(l => l.StartsWith("Warn"))); i++) await Task.Delay(100);
            await process.StopAsync();

            // The retransmission of event 7 is dropped with a warning. The first handler's failure
            // is logged as an error, and event 8 is still raised.
            Assert.Equal(2, raised.Count);
            Assert.True(raised.TryPeek(out var first));
            Assert.Equal((3, 1001, true, false), (first.PointID, first.CredentialID, first.Granted, first.UnknownCredential));
            Assert.Contains(memory.Logs, l => l.StartsWith("Warn|Duplicated request.") && l.Contains("TransactionID: 1. RetransmissionNumber: 1"));
            Assert.Contains("Error|Message processing error: subscriber failed", memory.Logs);
        }

        [Fact]
        public void BadNotificationPortSettingIsLogged()
        {
            var (logger, memory) = MemoryLogger("mc16");
            var client = new NotificationChannelClient();
            // 70000 is above the largest port, 65535, so starting logs a configuration error.
            var process = new MC16NotificationChannelAccessNotificationProcess(client, "MC16NotificationPort", Settings("127.0.0.1", "1", "70000"), logger);
            process.StartAsync();
            Assert.Contains(memory.Logs, l => l.StartsWith("Error|Access notification port configuration key 'MC16NotificationPort'"));
        }

        [Fact]
        public async Task CardReaderServerStartsFromTheSettings()
        {
            var port = FreePort();
            var (logger, memory) = MemoryLogger("reader");
            // The address and port keys feed the server configuration; the notification port is
            // unused here.
            var configuration = new CardReaderServerConfiguration(Settings("127.0.0.1", port.ToString(), "1"), logger);
            Assert.True(configuration.IsValid);

            using var server = new CardReaderInterfaceServer(configuration.Address, configuration.Port);
            await server.StartServerAsync();
            // A connected MQTT client shows that the server listens at the configured endpoint.
            using var client = await new DrataraMqttClientFactory("127.0.0.1", port, "secret", false).ConnectClientAsync();
            Assert.True(client.IsConnected);

            // A missing address or an out-of-range port makes the configuration invalid; the first
            // case also logs an error.
            Assert.False(new CardReaderServerConfiguration(Settings(null, "1884", "1"), logger).IsValid);
            Assert.Contains("Error|Cannot start Client, configuration missing or invalid", memory.Logs);
            Assert.False(new CardReaderServerConfiguration(Settings("127.0.0.1", "70000", "1"), logger).IsValid);
        }

        [Fact]
        public void UnityExtensionRegistrationsResolve()
        {
            // Each service interface resolves to the concrete class the extension registers.
            var container = new UnityContainer().AddExtension(new MqttRacsDeviceBusExtension());
            Assert.IsType<EpsoDeviceObjectValueFactory>(container.Resolve<IDeviceObjectValueFactory>());
            Assert.IsType<RacsDeviceObjectEventFactory>(container.Resolve<IRacsDeviceEventFactory>());
            Assert.IsType<EpsoDeviceObjectFactory>(container.Resolve<IDeviceObjectFactory>());
            Assert.IsType<Racs4MqttChangeOfValueInterface>(container.Resolve<IRacsChangeOfValueInterface>());
            Assert.IsType<Racs4MqttHeartbeatInterface>(container.Resolve<IRacsHeartbeatInterface>());
            Assert.IsType<Racs4MqttControlInterface>(container.Resolve<IRacsControlInterface>());
            Assert.IsType<Racs4MqttCommandInterface>(container.Resolve<IRacsCommandInterface>());
            Assert.IsType<RacsDevicesBus>(container.Resolve<IRacsDevicesBus>());
        }
    }
}
