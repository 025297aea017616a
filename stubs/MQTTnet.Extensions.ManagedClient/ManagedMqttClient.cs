// Stand-in for MQTTnet.Extensions.ManagedClient, which MQTTnet 4 had and MQTTnet 5 dropped:
// a client that keeps its connection up, reconnecting after the configured delay, built on the
// MQTTnet 5 client. Only what Dratara's client factory calls.
using System;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet.Diagnostics.Logger;

namespace MQTTnet.Extensions.ManagedClient
{
    /// <summary>
    /// The interface offers only these four members, while MQTTnet 4's IManagedMqttClient also
    /// queues outgoing messages (EnqueueAsync) and keeps subscriptions across reconnects
    /// (SubscribeAsync).
    /// </summary>
    public interface IManagedMqttClient : IDisposable
    {
        bool IsConnected { get; }

        IMqttClient InternalClient { get; }

        Task StartAsync(ManagedMqttClientOptions options);

        Task StopAsync();
    }

    public class ManagedMqttClientOptions
    {
        public MqttClientOptions ClientOptions { get; set; }

        public TimeSpan AutoReconnectDelay { get; set; } = TimeSpan.FromSeconds(5);
    }

    public class ManagedMqttClientOptionsBuilder
    {
        private readonly ManagedMqttClientOptions _options = new ManagedMqttClientOptions();

        public ManagedMqttClientOptionsBuilder WithClientOptions(MqttClientOptions options)
        {
            _options.ClientOptions = options;
            return this;
        }

        public ManagedMqttClientOptionsBuilder WithAutoReconnectDelay(TimeSpan delay)
        {
            _options.AutoReconnectDelay = delay;
            return this;
        }

        public ManagedMqttClientOptions Build()
        {
            if (_options.ClientOptions == null) throw new InvalidOperationException("The client options are not set.");
            return _options;
        }
    }

    public class ManagedMqttClient : IManagedMqttClient
    {
        private readonly IMqttClient _client;
        private readonly IMqttNetLogger _logger;
        private CancellationTokenSource _stop;
        private Task _maintainer;

        public ManagedMqttClient(IMqttClient client, IMqttNetLogger logger)
        {
            _client = client ?? throw new ArgumentNullException(nameof(client));
            _logger = logger;
        }

        public bool IsConnected => _client.IsConnected;

        public IMqttClient InternalClient => _client;

        /// <summary>
        /// Starts keeping the connection: it connects now and again after every loss, waiting
        /// the reconnect delay between tries, until StopAsync.
        /// </summary>
        public Task StartAsync(ManagedMqttClientOptions options)
        {
            if (options == null) throw new ArgumentNullException(nameof(options));
            if (_stop != null) throw new InvalidOperationException("The managed client is already started.");

            _stop = new CancellationTokenSource();
            var token = _stop.Token;
            _maintainer = Task.Run(() => MaintainConnectionAsync(options, token));
            return Task.CompletedTask;
        }

        private async Task MaintainConnectionAsync(ManagedMqttClientOptions options, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    if (!await _client.TryPingAsync(token))
                    {
                        await _client.ConnectAsync(options.ClientOptions, token);
                        continue;
                    }
                }
                catch (OperationCanceledException) when (token.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception exc)
                {
                    _logger?.Publish(MqttNetLogLevel.Warning, "ManagedMqttClient", "Connecting failed: " + exc.Message, null, exc);
                }

                try
                {
                    // The one AutoReconnectDelay paces both the ping while connected and the retry
                    // after a loss, whereas MQTTnet 4 checks a live connection every
                    // ConnectionCheckInterval, which is one second by default.
                    await Task.Delay(options.AutoReconnectDelay, token);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
            }
        }

        public async Task StopAsync()
        {
            if (_stop == null) return;
            _stop.Cancel();
            try { await _maintainer; } catch (OperationCanceledException) { }
            _stop = null;
            if (_client.IsConnected)
                await _client.DisconnectAsync();
        }

        public void Dispose()
        {
            StopAsync().GetAwaiter().GetResult();
            _client.Dispose();
        }
    }
}
