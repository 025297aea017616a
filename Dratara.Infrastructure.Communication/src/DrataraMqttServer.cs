/*
 * Hosts an MQTT broker on one IPv4 address and port, either plain or over TLS 1.2 with a
 * certificate generated at each start. Broker diagnostics go from an MqttNetEventLogger to the
 * NLog logger for the MQTT server source. One object keeps at most one broker: a second start
 * returns the running one, and Dispose stops it and clears the field so that a later start creates
 * a new one. Connection validation is a virtual hook that adds no checks unless a subclass
 * overrides it.
 */
using System;
using System.Net;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using MQTTnet.Server;
using NLog;
using Dratara.Infrastructure.Cryptography;
using MqttNetEventLogger = MQTTnet.Diagnostics.Logger.MqttNetEventLogger;
using MqttNetLogLevel = MQTTnet.Diagnostics.Logger.MqttNetLogLevel;

namespace Dratara.Infrastructure.Communication.Mqtt.Server
{
    public class DrataraMqttServer : IDrataraMqttServer, IDisposable
    {
        #region Fields

        private readonly string _address;
        private readonly ushort _port;
        private readonly bool _useTls;

        /// <summary>
        /// Null until the first start and again after Dispose; the start guard checks this field.
        /// </summary>
        private MqttServer _server;
        private readonly MqttServerFactory _mqttFactory;



        private readonly MqttNetEventLogger _serverLogger = new MqttNetEventLogger("server");
        private static readonly Logger MQTT_SERVER_LOGGER = CommunicationLogManager.GetLogger(LogSource.MQTT_SERVER);


        #endregion


        #region Constructors and destructor

        public DrataraMqttServer(string address, ushort port, bool useTls = false)
        {
            _address = address;
            _port = port;
            _useTls = useTls;


            // Uses the same level mapping as the client factory; any level other than the four
            // listed throws from inside the handler.
            _serverLogger.LogMessagePublished += (s, e) =>
            {
                switch (e.LogMessage.Level)
                {
                    case MqttNetLogLevel.Verbose:
                        MQTT_SERVER_LOGGER.Trace(e.LogMessage.ToString);
                        break;
                    case MqttNetLogLevel.Info:
                        MQTT_SERVER_LOGGER.Info(e.LogMessage);
                        break;
                    case MqttNetLogLevel.Warning:
                        MQTT_SERVER_LOGGER.Warn(e.LogMessage);
                        break;
                    case MqttNetLogLevel.Error:
                        MQTT_SERVER_LOGGER.Error(e.LogMessage);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            };

            _mqttFactory = new MqttServerFactory(_serverLogger);
        }


        #endregion


        #region Public methods

        public Task<MqttServer> StartServerAsync()
        {
            if (_useTls)
            {
                // A new certificate is generated for _address with a 2048-bit key on every TLS
                // start.
                var certificate = X509CertificateGenerator.Generate(_address, string.Empty, 2048);

                // The default unencrypted endpoint is disabled, so only the encrypted endpoint
                // listens on _address and _port.
                var builder = new MqttServerOptionsBuilder()
                    .WithoutDefaultEndpoint()
                    .WithEncryptedEndpoint()
                    .WithEncryptedEndpointBoundIPAddress(IPAddress.Parse(_address))
                    .WithEncryptedEndpointBoundIPV6Address(IPAddress.None)
                    .WithEncryptedEndpointPort(_port)
                    .WithEncryptionCertificate(certificate)
                    .WithEncryptionSslProtocol(SslProtocols.Tls12);

                return StartServerAsync(builder);
            }

            // IPAddress.Parse throws FormatException if _address is not an IP literal, for example
            // a host name.
            return StartServerAsync(new MqttServerOptionsBuilder()
                .WithDefaultEndpointBoundIPAddress(IPAddress.Parse(_address))
                .WithDefaultEndpointBoundIPV6Address(IPAddress.None)
                .WithDefaultEndpoint());
        }

        public async Task<MqttServer> StartServerAsync(MqttServerOptionsBuilder optionsBuilder)
        {
            if (_server != null)
            {
                MQTT_SERVER_LOGGER.Warn("Broker already started.");
                return _server;
            }

            // The configured port is applied to the default endpoint of whatever builder is passed
            // in, and the validation handler is attached before StartAsync so that the first
            // connections go through it.
            _server = _mqttFactory.CreateMqttServer(optionsBuilder.WithDefaultEndpointPort(_port).Build(), _serverLogger);
            _server.ValidatingConnectionAsync += ValidateConnection;

            await _server.StartAsync();

            return _server;
        }

        /// <summary>
        /// A subclass can override this and set the reason code on args to refuse a connection.
        /// </summary>
        protected virtual Task ValidateConnection(ValidatingConnectionEventArgs args)
        {
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            // Blocks until the broker has stopped.
            _server?.StopAsync().GetAwaiter().GetResult();
            _server = null;
        }

        #endregion
    }
}
