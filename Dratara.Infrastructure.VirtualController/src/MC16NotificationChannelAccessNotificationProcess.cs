/*
 * Listens for MC16 access notifications, drops retransmitted duplicates and raises each new one as
 * AccessData to subscribers of AccessDataAsync. StartAsync reads the port setting, subscribes to
 * the client's MessageReceived and starts listening. StopAsync disposes the client, unsubscribes
 * and cancels pending waits. Each incoming AccessNotificationMessage is checked under a
 * single-slot semaphore against a per-source history; a new message is recorded in that history
 * before subscribers are awaited. Two messages from the same source with equal
 * TransmissionTransactionId and EventTag count as one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dratara.Infrastructure.Communication.MC16.Notification;
using Dratara.Infrastructure.Configuration.Core;
using Dratara.Infrastructure.Utils.Helpers.Async;
using NLog;
using Dratara.Infrastructure.Utils.Extensions;

namespace Dratara.Infrastructure.VirtualController.Elevator.CallInterface
{
    public class MC16NotificationChannelAccessNotificationProcess : IAccessNotificationProcess
    {
        private readonly INotificationChannelClient _notificationChannelClient;
        private readonly string _notificationPortKey;
        private readonly IConfigurationManager _configurationManager;
        private readonly Logger _logger;

        private CancellationTokenSource _cancellationTokenSource;
        private CancellationToken _cancellationToken;
        /// <summary>
        /// Holds the async handlers attached through AccessDataAsync; InvokeAsync awaits them for
        /// each accepted message.
        /// </summary>
        private readonly AsyncEvent<AccessDataEventArgs> _accessData = new AsyncEvent<AccessDataEventArgs>();
        /// <summary>
        /// History keyed by the source's AddressWithPort, in arrival order; it is read and changed
        /// only while _messagesLock is held.
        /// </summary>
        private readonly Dictionary<string, List<AccessNotificationMessage>> _receivedMessages = new Dictionary<string, List<AccessNotificationMessage>>();
        /// <summary>
        /// A semaphore with one slot is used as the mutex because the duplicate check awaits, and a
        /// lock statement cannot contain an await.
        /// </summary>
        private readonly SemaphoreSlim _messagesLock = new SemaphoreSlim(1);
        /// <summary>
        /// Once a source's list holds more than this many entries, the oldest are trimmed before
        /// the next message is added.
        /// </summary>
        private readonly int _oldMessagesLimit = 128;

        public MC16NotificationChannelAccessNotificationProcess(
            INotificationChannelClient notificationChannelClient,
            string notificationPortKey,
            IConfigurationManager configurationManager,
            Logger logger)
        {
            _notificationChannelClient = notificationChannelClient;
            _notificationPortKey = notificationPortKey;
            _configurationManager = configurationManager;
            _logger = logger;
        }

        /// <summary>
        /// The token source is created before the handler is subscribed, so every message that
        /// arrives waits on a token that StopAsync can cancel.
        /// </summary>
        public void StartAsync()
        {
            _cancellationTokenSource = new CancellationTokenSource();
            _cancellationToken = _cancellationTokenSource.Token;

            var configuration = new MC16AccessNotificationConfiguration(_configurationManager, _notificationPortKey);

            if (configuration.IsValid)
            {
                var notificationPort = configuration.NotificationPort;
                _notificationChannelClient.MessageReceived += NotificationClientMessageReceived;
                _notificationChannelClient.StartListen(notificationPort);
            }
            else
            {
                _logger.Error($"Access notification port configuration key '{_notificationPortKey}' not exist ora have wrong value in settings.cofig");
            }
        }

        /// <summary>
        /// Runs as async void on the client's event thread, where an exception would reach the
        /// synchronization context or thread pool, not the caller; so a processing error is only
        /// logged. Messages other than AccessNotificationMessage are ignored.
        /// </summary>
        private async void NotificationClientMessageReceived(object sender, INotificationMessage notificationMessage)
        {
            _logger.Trace($"Notification received: {notificationMessage}");

            if (!(notificationMessage is AccessNotificationMessage accessGrantedNotificationFrame))
            {
                return;
            }

            try
            {
                // When this returns false the message is already in the history, so a
                // retransmission that arrives while subscribers are still running is treated as a
                // duplicate.
                if (!await IsDuplicatedRequestAsync())
                {
                    // The lock has been released by this point, so handlers for messages from
                    // different sources, or for different transactions, can run at the same time.
                    // A handler that throws is caught below, but its message stays recorded.
                    await _accessData.InvokeAsync(new AccessDataEventArgs(new AccessData(
                        accessGrantedNotificationFrame.PointId,
                        accessGrantedNotificationFrame.CredentialId,
                        accessGrantedNotificationFrame.Granted,
                        accessGrantedNotificationFrame.UnknownCredential)));
                }
                else
                {
                    _logger.Warn("Duplicated request. Address: {0}. Port: {1}. TransactionID: {2}. RetransmissionNumber: {3}".FormatWith(
                    accessGrantedNotificationFrame.Source.Address,
                    accessGrantedNotificationFrame.Source.Port,
                    accessGrantedNotificationFrame.TransmissionTransactionId,
                    accessGrantedNotificationFrame.RetransmissionNumber));
                }
            }
            catch (Exception e)
            {
                _logger.Error("Message processing error: " + e.Message);
            }
            
            // Returns false only for a new message, after recording it. It returns true for a
            // duplicate and also when the lock wait is cancelled by StopAsync, so a cancelled
            // message is reported in the duplicate warning rather than raised.
            async Task<bool> IsDuplicatedRequestAsync()
            {
                string sourceAddress = null;
                var lockTaken = false;

                try
                {
                    sourceAddress = accessGrantedNotificationFrame.Source.AddressWithPort;

                    _logger.Trace($"Wait for duplication check. Source: {sourceAddress}. " +
                    $"TTI: {accessGrantedNotificationFrame.TransmissionTransactionId}. EventTag: {accessGrantedNotificationFrame.EventTag}");

                    // Waits on the token set in StartAsync, so StopAsync can release callers still
                    // queued here.
                    await _messagesLock.WaitAsync(_cancellationToken);
                    lockTaken = true;

                    if (!IsDuplicatedRequest(sourceAddress, accessGrantedNotificationFrame))
                    {
                        if (!_receivedMessages.ContainsKey(sourceAddress))
                        {
                            _receivedMessages.Add(sourceAddress, new List<AccessNotificationMessage>());
                        }

                        var messagesCount = _receivedMessages[sourceAddress].Count;
                        // Example: a list of 129 entries exceeds 128, so 1 entry is removed and
                        // the new message brings it back to 129. The list therefore stays at no
                        // more than 129 entries.
                        if (messagesCount > _oldMessagesLimit)
                        {
                            ClearOldMessages(sourceAddress, messagesCount);
                        }

                        _receivedMessages[sourceAddress].Add(accessGrantedNotificationFrame);

                        return false;
                    }
                }
                catch (OperationCanceledException)
                {
                }
                finally
                {
                    // Releases only a lock this call took: a cancelled WaitAsync, or an error
                    // before it, leaves the lock to its owner.
                    if (lockTaken)
                    {
                        _messagesLock.Release();
                    }
                }

                return true;
            }

            void ClearOldMessages(string sourceAddress, int messagesCount)
            {
                try
                {
                    _logger.Debug(string.Format("Clear old messages. Source: {0}. Messages count: {1}. Messages to clear: {2}",
                        sourceAddress, messagesCount, messagesCount - _oldMessagesLimit));
                    
                    // Removes from the front, where the oldest messages are, because entries are
                    // appended in arrival order.
                    _receivedMessages[sourceAddress].RemoveRange(0, messagesCount - _oldMessagesLimit);
                }
                catch (Exception e)
                {
                    _logger.Error("Clear old messages. Error: " + e.Message);
                }
            }
        }

        /// <summary>
        /// The caller must hold _messagesLock. A source with no history is never a duplicate;
        /// otherwise the source's list is scanned linearly for a matching TransmissionTransactionId
        /// and EventTag. A message with the same transaction ID but a different EventTag passes.
        /// </summary>
        private bool IsDuplicatedRequest(string sourceAddress, AccessNotificationMessage accessNotificationMessage)
        {
            if (!_receivedMessages.ContainsKey(sourceAddress)) return false;

            var receivedMessages = _receivedMessages[sourceAddress];

            var isDuplicated = receivedMessages.Any(receivedMessage =>
                receivedMessage.TransmissionTransactionId == accessNotificationMessage.TransmissionTransactionId
                && receivedMessage.EventTag == accessNotificationMessage.EventTag);

            _logger.Trace(string.Format("Duplication check. Source: {0}. TTI: {1}. EventTag: {2}. IsDuplicated: {3}",
                    sourceAddress, accessNotificationMessage.TransmissionTransactionId, accessNotificationMessage.EventTag, isDuplicated));

            return isDuplicated;
        }

        /// <summary>
        /// Disposing the client first stops new notifications; cancelling the token then ends any
        /// duplicate check still waiting for the lock. Calling this before StartAsync skips the
        /// cancel because the token source is null.
        /// </summary>
        public Task StopAsync()
        {
            _notificationChannelClient.Dispose();
            _notificationChannelClient.MessageReceived -= NotificationClientMessageReceived;

            _cancellationTokenSource?.Cancel();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Handlers are stored in the AsyncEvent, so each accepted message awaits them through
        /// InvokeAsync instead of firing and forgetting them.
        /// </summary>
        public event Func<AccessDataEventArgs, Task> AccessDataAsync
        {
            add => _accessData.AddHandler(value);
            remove => _accessData.RemoveHandler(value);
        }
    }
}
