/*
 * Creates MQTT clients for one broker whose address, port, password and TLS flag are fixed at
 * construction. Plain and managed clients share one MqttNetEventLogger, and the constructor
 * forwards its messages to the NLog logger for the MQTT client source. Connection options come
 * from CreateClientOptionsBuilder unless a caller passes its own builder to ConnectClientAsync.
 * CreateMessage builds outgoing messages at QoS 0.
 */
using System;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Diagnostics.Logger;
using MQTTnet.Extensions.ManagedClient;
using MQTTnet.Protocol;
using NLog;

namespace Dratara.Infrastructure.Communication.Mqtt.Server
{
    public class DrataraMqttClientFactory
    {
        #region Fields

        private readonly MqttClientFactory _mqttFactory;

        /// <summary>
        /// Shared by every client this factory creates, so all their diagnostics pass through the
        /// one handler set up in the constructor.
        /// </summary>
        private readonly MqttNetEventLogger _clientLogger = new MqttNetEventLogger("client");
        private static readonly Logger MQTT_CLIENT_LOGGER = CommunicationLogManager.GetLogger(LogSource.MQTT_CLIENT);



        private readonly string _serverAddress;
        private readonly int _serverPort;
        private readonly string _password;
        private readonly bool _useTls;


        #endregion


        #region Constructors

        public DrataraMqttClientFactory(string serverAddress, int serverPort, string password, bool useTls)
        {
            _serverAddress = serverAddress;
            _serverPort = serverPort;
            _password = password;
            _useTls = useTls;

            // Maps the four MQTTnet levels onto NLog levels; any other level value makes the
            // handler throw ArgumentOutOfRangeException.
            _clientLogger.LogMessagePublished += (s, e) =>
            {
                switch (e.LogMessage.Level)
                {
                    case MqttNetLogLevel.Verbose:
                        MQTT_CLIENT_LOGGER.Trace(e.LogMessage);
                        break;
                    case MqttNetLogLevel.Info:
                        MQTT_CLIENT_LOGGER.Info(e.LogMessage);
                        break;
                    case MqttNetLogLevel.Warning:
                        MQTT_CLIENT_LOGGER.Warn(e.LogMessage);
                        break;
                    case MqttNetLogLevel.Error:
                        MQTT_CLIENT_LOGGER.Error(e.LogMessage);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            };

            _mqttFactory = new MqttClientFactory();
        }

        #endregion


        #region Public methods

        public Task<IMqttClient> ConnectClientAsync()
        {
            return ConnectClientAsync(CreateClientOptionsBuilder());
        }

        /// <summary>
        /// The client is created and connected before it is returned; if ConnectAsync fails, its
        /// exception propagates and no client is returned.
        /// </summary>
        public async Task<IMqttClient> ConnectClientAsync(MqttClientOptionsBuilder optionsBuilder)
        {
            if (optionsBuilder == null) throw new ArgumentNullException(nameof(optionsBuilder));

            IMqttClient result = CreateClient();
            await result.ConnectAsync(optionsBuilder.Build());
            return result;
        }

        /// <summary>
        /// Starts a managed client built from the same default options, with a five-second delay
        /// between reconnect attempts.
        /// </summary>
        public async Task<IManagedMqttClient> ConnectManagedClientAsync()
        {
            var result = CreateManagedMqttClient();

            var mqttClientOptions = CreateClientOptionsBuilder().Build();

            var options = new ManagedMqttClientOptionsBuilder()
                .WithClientOptions(mqttClientOptions)
                .WithAutoReconnectDelay(TimeSpan.FromSeconds(5))
                .Build();

            await result.StartAsync(options);
            return result;
        }

        private IManagedMqttClient CreateManagedMqttClient()
        {
            // The inner client is created without a logger, and the managed wrapper receives
            // _clientLogger.
            return new ManagedMqttClient(_mqttFactory.CreateMqttClient(), _clientLogger);
        }

        private IMqttClient CreateClient()
        {
            return _mqttFactory.CreateMqttClient(_clientLogger);
        }

        private MqttClientOptionsBuilder CreateClientOptionsBuilder()
        {
            // Authenticates with a fixed user name and the password given to the constructor.
            var optionsBuilder =
                new MqttClientOptionsBuilder()
                    .WithTcpServer(_serverAddress, _serverPort)
                    .WithCredentials("default_user", _password);

            // With TLS on, only TLS 1.2 is requested; with it off, the connection is plain TCP.
            if (_useTls)
                optionsBuilder.WithTlsOptions(new MqttClientTlsOptions
                {
                    UseTls = true,
                    SslProtocol = System.Security.Authentication.SslProtocols.Tls12
                });

            return optionsBuilder;
        }


        public MqttApplicationMessage CreateMessage(string topic, string payload)
        {
            // The string is encoded as UTF-8, so "on" becomes a two-byte payload.
            return CreateMessage(topic, System.Text.Encoding.UTF8.GetBytes(payload));
        }


        public MqttApplicationMessage CreateMessage(string topic, byte[] payload)
        {
            // AtMostOnce means no acknowledgement is exchanged, so a message can be lost but is
            // never delivered twice.
            return new MqttApplicationMessageBuilder()
                .WithTopic(topic)
                .WithPayload(payload)
                .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtMostOnce)
                .Build();
        }

        #endregion
    }
}
