using System;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Dratara.Infrastructure.Communication.Mqtt.Server;
using MQTTnet;
using NLog;
using NLog.Targets;
using Xunit;

namespace Dratara.Infrastructure.Communication.Tests
{
    public class MqttTests
    {
        /// <summary>
        /// Binding port 0 lets the OS pick an unused loopback port; the listener is stopped so the
        /// broker can bind that port itself.
        /// </summary>
        private static ushort FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Polls every 100 ms and returns quietly when time runs out, so the caller's own assertion
        /// reports the failure.
        /// </summary>
        private static async Task WaitFor(Func<bool> condition, int seconds)
        {
            for (var end = DateTime.UtcNow.AddSeconds(seconds); !condition() && DateTime.UtcNow < end;)
                await Task.Delay(100);
        }

        [Fact]
        public async Task BrokerStartsOnceAndStopsOnDispose()
        {
            // Keeps Warn and higher in memory so the test can look for the second start's warning.
            var memory = new MemoryTarget { Layout = "${level}|${message}" };
            NLog.Config.SimpleConfigurator.ConfigureForTargetLogging(memory, LogLevel.Warn);
            var port = FreePort();
            var broker = new DrataraMqttServer("127.0.0.1", port);

            var server = await broker.StartServerAsync();
            Assert.True(server.IsStarted);
            // A second start returns the same server instance and only logs a warning.
            Assert.Same(server, await broker.StartServerAsync());
            Assert.Contains("Warn|Broker already started.", memory.Logs);

            broker.Dispose();
            Assert.False(server.IsStarted);
            var client = new DrataraMqttClientFactory("127.0.0.1", port, "secret", false);
            // Once disposed, the broker must refuse connections on its port.
            await Assert.ThrowsAnyAsync<Exception>(() => client.ConnectClientAsync());
        }

        [Fact]
        public async Task TlsClientConnectsToTheTlsBrokerOnceItTrustsItsCertificate()
        {
            var port = FreePort();
            using var broker = new DrataraMqttServer("127.0.0.1", port, useTls: true);
            await broker.StartServerAsync();

            var factory = new DrataraMqttClientFactory("127.0.0.1", port, "secret", true);
            // The broker's certificate is not yet trusted by this user, so the TLS connection
            // fails.
            await Assert.ThrowsAnyAsync<Exception>(() => factory.ConnectClientAsync());

            // The broker's certificate is self-signed: the client connects once this user trusts it.
            using var certificate = await BrokerCertificate(port);
            // The certificate goes into this user's Root store and is removed in the finally
            // block, so it stays trusted only for the connect inside the try.
            using var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(certificate);
            try
            {
                using var client = await factory.ConnectClientAsync();
                Assert.True(client.IsConnected);
            }
            finally
            {
                store.Remove(certificate);
            }
            // A client without TLS cannot talk to the TLS broker.
            await Assert.ThrowsAnyAsync<Exception>(() => new DrataraMqttClientFactory("127.0.0.1", port, "secret", false).ConnectClientAsync());
        }

        private static async Task<X509Certificate2> BrokerCertificate(int port)
        {
            using var tcp = new TcpClient();
            await tcp.ConnectAsync(IPAddress.Loopback, port);
            X509Certificate2 presented = null;
            // The callback keeps the presented certificate and returns true, since a new object is
            // never null, so the handshake completes whatever the chain errors are.
            using var ssl = new SslStream(tcp.GetStream(), false, (s, certificate, chain, errors) => (presented = new X509Certificate2(certificate)) != null);
            await ssl.AuthenticateAsClientAsync("127.0.0.1");
            return presented;
        }

        [Fact]
        public async Task PublishedMessagesReachASubscriber()
        {
            var port = FreePort();
            using var broker = new DrataraMqttServer("127.0.0.1", port);
            await broker.StartServerAsync();
            var factory = new DrataraMqttClientFactory("127.0.0.1", port, "secret", false);

            using var subscriber = await factory.ConnectClientAsync();
            var received = new System.Collections.Concurrent.ConcurrentQueue<(string Topic, string Payload)>();
            subscriber.ApplicationMessageReceivedAsync += e =>
            {
                received.Enqueue((e.ApplicationMessage.Topic, e.ApplicationMessage.ConvertPayloadToString()));
                return Task.CompletedTask;
            };
            // "racs/#" matches both topics published below.
            await subscriber.SubscribeAsync(new MqttClientSubscribeOptionsBuilder().WithTopicFilter("racs/#").Build());

            using var publisher = await factory.ConnectClientAsync();
            await publisher.PublishAsync(factory.CreateMessage("racs/text", "hello"));
            await publisher.PublishAsync(factory.CreateMessage("racs/bytes", new byte[] { 0x41, 0x42 }));

            await WaitFor(() => received.Count == 2, 5);
            // 0x41 and 0x42 are ASCII "A" and "B", so the byte payload reads back as "AB".
            Assert.Equal(new[] { ("racs/text", "hello"), ("racs/bytes", "AB") }, received.ToArray());
        }

        [Fact]
        public async Task ManagedClientReconnectsWhenTheBrokerComesBack()
        {
            var port = FreePort();
            // No using here: the test disposes and restarts this same broker instance.
            var broker = new DrataraMqttServer("127.0.0.1", port);
            await broker.StartServerAsync();

            using var client = await new DrataraMqttClientFactory("127.0.0.1", port, "secret", false).ConnectManagedClientAsync();
            await WaitFor(() => client.IsConnected, 5);
            Assert.True(client.IsConnected);

            broker.Dispose();
            await WaitFor(() => !client.IsConnected, 5);
            Assert.False(client.IsConnected);

            await broker.StartServerAsync();
            // Waits longer than for the disconnect, because the managed client reconnects on its
            // own retries rather than on demand.
            await WaitFor(() => client.IsConnected, 15);
            Assert.True(client.IsConnected);
            broker.Dispose();
        }
    }
}
