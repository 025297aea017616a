using System;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using NLog;

namespace Dratara.Infrastructure.Communication.MC16.Notification
{
    /// <summary>
    /// A message that a device sends over the MC16 notification channel.
    /// </summary>
    public interface INotificationMessage
    {
        NotificationSource Source { get; }
    }

    /// <summary>
    /// Where a notification came from.
    /// </summary>
    public class NotificationSource
    {
        public NotificationSource(string address, int port)
        {
            Address = address;
            Port = port;
        }

        public string Address { get; }

        public int Port { get; }

        public string AddressWithPort => $"{Address}:{Port}";
    }

    /// <summary>
    /// An access decision at an access point, sent as a JSON datagram:
    /// {"type":"access","tti":1,"retransmission":0,"eventTag":7,"pointId":3,"credentialId":1001,"granted":true,"unknownCredential":false}.
    /// A device repeats a datagram with the same tti and eventTag and a higher retransmission number
    /// until it is sure it arrived.
    /// </summary>
    public class AccessNotificationMessage : INotificationMessage
    {
        public NotificationSource Source { get; set; }
        public int TransmissionTransactionId { get; set; }
        public int RetransmissionNumber { get; set; }
        public long EventTag { get; set; }
        public int PointId { get; set; }
        public int CredentialId { get; set; }
        public bool Granted { get; set; }
        public bool UnknownCredential { get; set; }

        /// <summary>
        /// The message in a datagram, or null when the datagram holds another kind of message.
        /// Malformed JSON throws JsonException.
        /// </summary>
        public static AccessNotificationMessage Parse(byte[] datagram, IPEndPoint source)
        {
            var root = JsonDocument.Parse(datagram).RootElement;
            if (root.GetProperty("type").GetString() != "access") return null;

            return new AccessNotificationMessage
            {
                Source = new NotificationSource(source.Address.ToString(), source.Port),
                TransmissionTransactionId = root.GetProperty("tti").GetInt32(),
                RetransmissionNumber = root.GetProperty("retransmission").GetInt32(),
                EventTag = root.GetProperty("eventTag").GetInt64(),
                PointId = root.GetProperty("pointId").GetInt32(),
                CredentialId = root.GetProperty("credentialId").GetInt32(),
                Granted = root.GetProperty("granted").GetBoolean(),
                UnknownCredential = root.GetProperty("unknownCredential").GetBoolean()
            };
        }

        public override string ToString()
        {
            return $"Access. Source: {Source?.AddressWithPort}. TTI: {TransmissionTransactionId}. Retransmission: {RetransmissionNumber}. EventTag: {EventTag}. " +
                   $"Point: {PointId}. Credential: {CredentialId}. Granted: {Granted}. Unknown credential: {UnknownCredential}";
        }
    }

    public interface INotificationChannelClient : IDisposable
    {
        event EventHandler<INotificationMessage> MessageReceived;

        void StartListen(int port);
    }

    /// <summary>
    /// Listens for notification datagrams on a UDP port and raises MessageReceived for each one it
    /// can read; others are logged and dropped.
    /// </summary>
    public class NotificationChannelClient : INotificationChannelClient
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private CancellationTokenSource _cancellationTokenSource;
        private UdpClient _udpClient;
        private bool _disposing;

        public event EventHandler<INotificationMessage> MessageReceived;

        public async void StartListen(int port)
        {
            _cancellationTokenSource = new CancellationTokenSource();
            var token = _cancellationTokenSource.Token;
            _disposing = false;
            _udpClient = new UdpClient(new IPEndPoint(IPAddress.Any, port));

            Logger.Info($"NotificationChannel start listening on: {port}");

            while (!token.IsCancellationRequested)
            {
                try
                {
                    var result = await _udpClient.ReceiveAsync();
                    if (result.Buffer.Length == 0) continue;

                    var message = AccessNotificationMessage.Parse(result.Buffer, result.RemoteEndPoint);
                    if (message == null)
                    {
                        Logger.Debug($"Notification of another kind dropped, from {result.RemoteEndPoint}");
                        continue;
                    }

                    MessageReceived?.Invoke(this, message);
                }
                catch (Exception exc) when (_disposing || exc is ObjectDisposedException && _udpClient.Client == null)
                {
                    break;
                }
                catch (Exception exc)
                {
                    Logger.Error("Exception in OnReceiveData: " + exc.Message);
                }
            }
        }

        public void Dispose()
        {
            _cancellationTokenSource?.Cancel();
            _disposing = true;
            _udpClient?.Close();
        }
    }
}
