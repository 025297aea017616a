/*
 * Listens for UDP datagrams on a port, parses each non-empty one as a JSON buffer-state
 * notification and raises MessageReceived with it. StartListening builds the socket and loops on
 * ReceiveAsync until Dispose cancels the token and closes the socket. The _disposing flag and a
 * null socket let the handlers tell a shutdown from a failure.
 */
using NLog;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Dratara.Infrastructure.Device.RVOS.Communication.EventObserver.Listener
{
    public class RVOSListener
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Created anew by each StartListening call; Dispose cancels it, and the loop checks it
        /// only between receives.
        /// </summary>
        private CancellationTokenSource _listenerCancellationTokenSource;
        private CancellationToken _listenerCancellationToken;

        protected UdpClient UdpClient;

        /// <summary>
        /// Set by Dispose so that the exception handlers can tell a deliberate close from a failure
        /// and leave the loop.
        /// </summary>
        private bool _disposing;

        /// <summary>
        /// Delagát pre prijatie novej správy.
        /// </summary>
        public event EventHandler<EventNotificationMessage> MessageReceived;

        /// <summary>
        /// Spustenie naslúchajúceho servisu pre príchdzíucu správu.
        /// </summary>
        /// <param name="remotePort">Definuje port, na ktorom je vytvorený naslúchajúci socket</param>
        public async void StartListening(int remotePort)
        {
            _listenerCancellationTokenSource = new CancellationTokenSource();
            _listenerCancellationToken = _listenerCancellationTokenSource.Token;

            _disposing = false;
            // The address-reuse options are set before the socket is bound, so that other
            // listeners can share the port.
            UdpClient = new UdpClient()
            {
                Client =
                {
                    EnableBroadcast = true,
                    ReceiveBufferSize = 1024,
                    SendBufferSize = 1024,
                    ReceiveTimeout = 500,
                    SendTimeout = 100
                }
            };

            UdpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            UdpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ExclusiveAddressUse, false);
            // Binds to remotePort on every local interface. A failure here is not thrown back to
            // the caller, because the method is async void.
            UdpClient.Client.Bind(new IPEndPoint(IPAddress.Any, remotePort));

            Logger.Info($"NotificationChannel start listening on: {remotePort}");

            while (!_listenerCancellationToken.IsCancellationRequested)
            {
                try
                {
                    Logger.Trace($"NotificationChannel wait for message on: {remotePort}");
                    // No token is passed to ReceiveAsync, so a pending receive ends only when
                    // Dispose closes the socket and the call throws.
                    var receivedResult = await UdpClient.ReceiveAsync();
                    OnReceiveData(receivedResult);
                }
                catch (SocketException exc)
                {
                    // Socket errors are logged and the loop goes on; after Dispose, the loop
                    // condition then sees the cancelled token and stops.
                    Logger.Error(exc.Message);
                }
                catch (ObjectDisposedException)
                {
                    if (UdpClient.Client == null || _disposing == true)
                    {
                        break;
                    }
                    else
                    {
                        Logger.Error("Connection has been disposed");
                    }
                }
                catch (Exception exc)
                {
                    if (UdpClient.Client == null || _disposing == true)
                    {
                        break;
                    }
                    else
                    {
                        Logger.Error("Exception in OnRecieveData: " + exc.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Prichodzi sprava v asynch mode.
        /// </summary>
        /// <param name="result">Vstupný parameter</param>
        private void OnReceiveData(UdpReceiveResult result)
        {
            try
            {
                IPEndPoint remoteIpEp = result.RemoteEndPoint;
                byte[] receivedBytes = result.Buffer;
                // Empty datagrams are dropped without raising the event.
                if (receivedBytes.Length == 0)
                {
                    return;
                }

                // Malformed JSON or a missing key throws here and is logged by the last catch, so
                // one bad datagram does not stop listening.
                var message = new EventNotificationMessage(receivedBytes);

                RaiseNotificationMessage(message);
            }
            catch (SocketException exc)
            {
                Logger.Error(exc.Message);
            }
            catch (ObjectDisposedException)
            {
                Logger.Error("Connection has been disposed");
            }
            catch (Exception exc)
            {
                Logger.Error("Exception in OnRecieveData: " + exc.Message);
            }
        }

        private void RaiseNotificationMessage(EventNotificationMessage notificationMessage)
        {
            // Handlers run synchronously on the receive loop, so a slow handler delays the next
            // receive, and one that throws is logged by OnReceiveData.
            MessageReceived?.Invoke(this, notificationMessage);
        }

        public void Dispose()
        {
            // Cancel and set the flag before closing, so that whichever exception the pending
            // receive raises, the loop exits instead of logging and waiting again.
            _listenerCancellationTokenSource?.Cancel();

            _disposing = true;
            Logger.Debug("Before: UdpClient.Close()");
            UdpClient?.Close();
            Logger.Debug("After: UdpClient.Close()");
        }
    }
}
