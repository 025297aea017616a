/*
 * Drives one RVOS device over an RVOSClient connection: each operation builds an RVOSCommandFrame
 * carrying the shared RVOSAuthentication, sends it through one lock, and turns the JSON or binary
 * reply into a status, a value or a decrypted object. Connect must run before any other device
 * call, because every send goes through the client that Connect creates. Large objects are read in
 * three steps: a prepare command, status polling in HandleLongLastingProcess while the device
 * reports PROCESSING, then a binary fetch decrypted with the reply's IV and the device key. Writes
 * encrypt with a fresh random IV, upload, and then check or poll a status command. Short device
 * queries use plain or binary API commands whose argument is hex-formatted text, and progress is
 * reported through three events.
 */
using NLog;
using Dratara.Infrastructure.Device.RVOS.Client;
using Dratara.Infrastructure.Device.RVOS.Communication.EventObserver;
using Dratara.Infrastructure.Device.RVOS.Communication.EventObserver.Listener;
using Dratara.Infrastructure.Device.RVOS.Communication.Objects.EventLog;
using Dratara.Infrastructure.Device.RVOS.Frame;
using Dratara.Infrastructure.Device.RVOS.Frame.Command;
using Dratara.Infrastructure.Device.RVOS.Frame.Command.Enumerations;
using Dratara.Infrastructure.Device.RVOS.Frame.Response;
using Dratara.Infrastructure.Device.RVOS.Frame.Response.Base;
using Dratara.Infrastructure.Device.RVOS.Objects;
using Dratara.Infrastructure.Device.RVOS.Objects.Blacklist;
using Dratara.Infrastructure.Device.RVOS.Objects.Configuration;
using Dratara.Infrastructure.Device.RVOS.Objects.Credential;
using Dratara.Infrastructure.Device.RVOS.Objects.DeviceParameters;
using Dratara.Infrastructure.Device.RVOS.Objects.Schedule;
using Dratara.Infrastructure.Device.RVOS.Objects.Status;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace Dratara.Infrastructure.Device.RVOS
{
    /// <summary>
    /// Implements the RVOS-specific interface and the generic IDrataraDevice; the generic members
    /// near the end map onto RVOS operations, taking the signature from GetVersion and the
    /// configuration from Authenticate followed by GetConfiguration. One instance holds one client
    /// and one authentication object, so all of its requests run one at a time through
    /// SendWithLock.
    /// </summary>
    public class RVOSDrataraDevice : IRVOSDrataraDevice, IDrataraDevice, IDisposable
    {
        /// <summary>
        /// Shared by all instances; each catch block writes only the exception message, prefixed
        /// with a method name, and then rethrows, so callers still see every failure.
        /// </summary>
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly string _address;
        private readonly int _port;
        private readonly string _user;
        private readonly string _password;
        /// <summary>
        /// The key has two roles: it seeds the RVOSAuthentication built in the constructor, and it
        /// is set as Key on every payload object that is encrypted for upload or decrypted after
        /// download.
        /// </summary>
        private readonly byte[] _key;

        public string Address { get => _address; }

        public int Port { get => _port; }

        public string User { get => _user; }

        public string Password { get => _password; }

        /// <summary>
        /// Returns the stored array itself, so a caller that changes its contents also changes the
        /// key later set on payload objects.
        /// </summary>
        public byte[] Key { get => _key; }


        /// <summary>
        /// Null until Connect runs; SendWithLock calls SendCommand on it, so a command issued
        /// before Connect ends in a NullReferenceException, which the calling method logs and
        /// rethrows.
        /// </summary>
        private RVOSClient _rvosClient;
        /// <summary>
        /// Built once from the key and passed into every RVOSCommandFrame; Authenticate also uses
        /// it to compute the challenge values and to check the device's answer.
        /// </summary>
        private RVOSAuthentication _authentication;
        /// <summary>
        /// Replaced by a new source at the start of each HandleLongLastingProcess call; the polling
        /// loop ends early if this token reports cancellation.
        /// </summary>
        private CancellationTokenSource _cancellationSource;
        public RVOSListener Listener;
        /// <summary>
        /// Held around each single SendCommand call, so threads sharing this instance never have
        /// two sends running at once, and each command is paired with the reply that the same call
        /// returns.
        /// </summary>
        private object _sendLock = new object();

        #region Constructors

        /// <summary>
        /// Only stores the connection values and builds the authentication object; no network
        /// activity happens until Connect is called.
        /// </summary>
        public RVOSDrataraDevice(string address, int port, string user, string password, byte[] key)
        {
            _address = address;
            _port = port;
            _user = user;
            _password = password;
            _key = key;
            _authentication = new RVOSAuthentication(_key);
        }

        #endregion Constructors

        #region Events

        /// <summary>
        /// Forwarded from the client's own transfer progress event once Connect has subscribed to
        /// it.
        /// </summary>
        public event EventHandler<FileTransferProgressChangedEventArgs> FileTransferProgressChanged;

        /// <summary>
        /// Raised while HandleLongLastingProcess polls a device-side operation, with the progress
        /// and command text the device reports, and raised once more with the final status when
        /// polling ends.
        /// </summary>
        public event EventHandler<FileProcessingProgressChangedEventArgs> FileProcessingProgressChanged;

        /// <summary>
        /// Raised only when GetEventLogEntries reads a range that spans two or more files, once
        /// after each file has been decrypted.
        /// </summary>
        public event EventHandler<EventLogReadProgressChangedEventArgs> EventLogReadProgressChanged;

        #endregion Events

        #region Private methods

        /// <summary>
        /// These helpers raise their event synchronously on the calling thread; when no handler is
        /// attached, the null-conditional call does nothing.
        /// </summary>
        private void InvokeEventLogReadProgressChanged(int progress)
        {
            EventLogReadProgressChanged?.Invoke(this, new EventLogReadProgressChangedEventArgs(progress));
        }

        private void InvokeFileTransferProgressChanged(int progress)
        {
            FileTransferProgressChanged?.Invoke(this, new FileTransferProgressChangedEventArgs(progress));
        }

        private void InvokeFileProcessingProcessChanged(int progress, string command)
        {
            FileProcessingProgressChanged?.Invoke(this, new FileProcessingProgressChangedEventArgs(progress, command));
        }

        /// <summary>
        /// Fills 16 bytes from the cryptographic random number generator; each upload calls this,
        /// so the IV is new for every payload rather than reused.
        /// </summary>
        private static byte[] CreateIV()
        {
            byte[] iv = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(iv);
            }
            return iv;
        }

        /// <summary>
        /// Every device request goes through this method, so the lock is taken once per request and
        /// released as soon as the client returns its reply or throws.
        /// </summary>
        private RVOSResponse SendWithLock(IRVOSCommandFrame command)
        {
            lock (_sendLock)
            {
                return _rvosClient.SendCommand(command);
            }
        }

        /// <summary>
        /// Polls the given status frame until the device stops reporting PROCESSING. While the
        /// status is PROCESSING and progress is below 100, each reply raises the processing event
        /// and is followed by a 200 ms pause. After the loop the last status is reported once more.
        /// Anything other than SUCCESS, including FAILED or a PROCESSING status left by
        /// cancellation, becomes an RVOSDrataraDeviceException carrying that status.
        /// </summary>
        private void HandleLongLastingProcess(RVOSCommandFrame commandFrame)
        {
            _cancellationSource = new CancellationTokenSource();
            RVOSStatus lastStatus;
            do
            {
                try
                {
                    // If the reply is not a JSON response, the as cast yields null, and reading
                    // Document then throws; the catch logs that exception and throws it on.
                    JsonRVOSResponse response = SendWithLock(commandFrame) as JsonRVOSResponse;
                    lastStatus = new RVOSStatus(response.Document);
                }
                catch (Exception ex)
                {
                    _logger.Error($"HandleLongLastingProcess() => {ex.Message}");
                    throw ex;
                }
                

                // Example: replies of PROCESSING 40, PROCESSING 80 and SUCCESS 100 raise progress
                // 40 and 80 with a pause after each, then 100 after the loop, and the method
                // returns normally.
                if (lastStatus.Status == RVOSStatusType.PROCESSING && lastStatus.Progress < 100)
                {
                    InvokeFileProcessingProcessChanged(lastStatus.Progress, lastStatus.Command);
                    Thread.Sleep(200);
                }
            } while (lastStatus.Status == RVOSStatusType.PROCESSING && !_cancellationSource.Token.IsCancellationRequested);
            InvokeFileProcessingProcessChanged(lastStatus.Progress, lastStatus.Command);
            if (lastStatus.Status != RVOSStatusType.SUCCESS)
            {
                throw new RVOSDrataraDeviceException(lastStatus);
            }
        }

        #endregion Private methods
         
        #region IRVOSDrataraDevice implementation

        /// <summary>
        /// Creates a new client from the stored address, port, user and password and does not
        /// authenticate. It returns true on success; anything the client constructor throws is
        /// logged and rethrown.
        /// </summary>
        public bool Connect()
        {
            try
            {
                _rvosClient = new RVOSClient(_address, _port, _user, _password);
                // This subscription lets the device re-raise the client's transfer progress; the
                // client's events reach this device's subscribers only after this line has run.
                _rvosClient.FileTransferProgressChanged += _rvosClient_FileTransferProgressChanged;
            }
            catch (Exception ex)
            {
                _logger.Error($"Connect() => {ex.Message}");
                throw;
            }

            return true;
        }

        /// <summary>
        /// This does nothing if Connect has not created the client. Dispose calls this method too.
        /// </summary>
        public void Disconnect()
        {
            _rvosClient?.Disconnect();
        }

        /// <summary>
        /// Passes only the progress value on, and this device, not the client, becomes the sender
        /// seen by subscribers.
        /// </summary>
        private void _rvosClient_FileTransferProgressChanged(object sender, FileTransferProgressChangedEventArgs e)
        {
            InvokeFileTransferProgressChanged(e.Progress);
        }

        /// <summary>
        /// Runs a three-step exchange whose order matters. The first reply's rnd value is the input
        /// for the external authentication value. The reply to the internal step, read from int, is
        /// checked locally by VerifyInternalAuthentication, whose result becomes the return value.
        /// If a reply lacks one of these properties, GetProperty throws, and the error is logged
        /// and rethrown instead of producing false.
        /// </summary>
        public bool Authenticate()
        {
            try
            {
                JsonRVOSResponse response = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_AUTHENTICATE)) as JsonRVOSResponse;
                string rnd = response.Document.RootElement.GetProperty("rnd").GetString();

                // The external value depends on rnd from the reply just received, so this step
                // cannot be sent before the first command's reply arrives.
                string extAuthValue = _authentication.GetExternalAuthenticationValue(rnd);
                response = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_AUTHENTICATE_EXTERNAL, extAuthValue)) as JsonRVOSResponse;

                bool verified = response.Document.RootElement.GetProperty("verified").GetBoolean();

                // The internal value is produced locally, and the device's answer to it is what
                // decides the result.
                string intAuthValue = _authentication.GetInternalAuthenticationValue();
                response = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_AUTHENTICATE_INTERNAL, intAuthValue)) as JsonRVOSResponse;
                string @int = response.Document.RootElement.GetProperty("int").GetString();
                return _authentication.VerifyInternalAuthentication(@int);
            }
            catch (Exception ex)
            {
                _logger.Error($"Authenticate() => {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Returns the whole reply root as raw JSON text without parsing any field, so the caller
        /// interprets the status layout.
        /// </summary>
        public string GetStatus()
        {
            try
            {
                JsonRVOSResponse response = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.GET_STATUS)) as JsonRVOSResponse;
                return response.Document.RootElement.GetRawText();
            }
            catch (Exception ex)
            {
                _logger.Error($"GetVersion() => {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Reads the ver string from the reply; if the reply has no ver property, GetProperty
        /// throws, and the error is logged and rethrown.
        /// </summary>
        public string GetVersion()
        {
            try
            {
                JsonRVOSResponse response = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.GET_VERSION)) as JsonRVOSResponse;
                return response.Document.RootElement.GetProperty("ver").GetString();
            }
            catch (Exception ex)
            {
                _logger.Error($"GetVersion() => {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Follows the prepare, poll, fetch pattern for the credential identified by cid. A FAILED
        /// prepare with E_FILE_ACCESS_OPEN or E_CRD_UID means no such credential, and the method
        /// returns null; any other FAILED status throws. Statuses other than PROCESSING and FAILED
        /// go straight to the fetch.
        /// </summary>
        public RVOSCredential GetCredential(uint cid)
        {
            try
            {
                JsonRVOSResponse response1 = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.PREPARE_CREDENTIAL, cid)) as JsonRVOSResponse;
                RVOSStatus jsonStatus1 = new RVOSStatus(response1.Document);
                if (jsonStatus1.Status == RVOSStatusType.PROCESSING)
                {
                    HandleLongLastingProcess(new RVOSCommandFrame(_authentication, RVOSCommand.GET_CREDENTIAL_PREPARATION_STATUS, cid));
                }
                else if (jsonStatus1.Status == RVOSStatusType.FAILED)
                {
                    if (jsonStatus1.Error.ErrorType == RVOSStatusError.RVOSErrorType.E_FILE_ACCESS_OPEN
                        || jsonStatus1.Error.ErrorType == RVOSStatusError.RVOSErrorType.E_CRD_UID)
                    {
                        return null;
                    }
                    throw new RVOSDrataraDeviceException(jsonStatus1);
                }

                // The credential arrives as a configuration payload. It is decrypted with the IV
                // sent in this reply and the device key, and the first entry of its Credentials is
                // returned.
                BinaryRVOSResponse response2 = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.GET_CREDENTIAL, cid)) as BinaryRVOSResponse;

                var configuration = new RVOSConfiguration();
                configuration.IV = response2.IV;
                configuration.Key = _key;
                configuration.Decrypt(response2.Response);
                return configuration.Credentials[0];
            }
            catch (Exception ex)
            {
                _logger.Error($"GetCredential() => {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Unlike GetCredential, any prepare status other than PROCESSING or SUCCESS throws here,
        /// with no null result. The blacklist also arrives as a configuration payload, and only its
        /// Blacklist part is returned.
        /// </summary>
        public RVOSBlacklist GetBlacklist()
        {
            try
            {
                JsonRVOSResponse response1 = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.PREPARE_BLACKLIST)) as JsonRVOSResponse;
                RVOSStatus jsonStatus1 = new RVOSStatus(response1.Document);
                if (jsonStatus1.Status == RVOSStatusType.PROCESSING)
                {
                    HandleLongLastingProcess(new RVOSCommandFrame(_authentication, RVOSCommand.GET_BLACKLIST_PREPARATION_STATUS));
                }
                else if (jsonStatus1.Status != RVOSStatusType.SUCCESS)
                {
                    throw new RVOSDrataraDeviceException(jsonStatus1);
                }

                // The fetch comes only after preparation has reached SUCCESS, either at once or
                // after polling.
                BinaryRVOSResponse response2 = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.GET_BLACKLIST)) as BinaryRVOSResponse;
                var config = new RVOSConfiguration();
                config.IV = response2.IV;
                config.Key = _key;
                config.Decrypt(response2.Response);

                return config.Blacklist;
            }
            catch (Exception ex)
            {
                _logger.Error($"GetBlacklist() => {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Same prepare, poll, fetch order as GetBlacklist; the payload decrypts into a
        /// configuration, and only its Schedules list is returned.
        /// </summary>
        public IList<RVOSSchedule> GetSchedules()
        {
            try
            {
                JsonRVOSResponse response1 = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.PREPARE_SCHEDULES)) as JsonRVOSResponse;
                RVOSStatus jsonStatus1 = new RVOSStatus(response1.Document);
                if (jsonStatus1.Status == RVOSStatusType.PROCESSING)
                {
                    HandleLongLastingProcess(new RVOSCommandFrame(_authentication, RVOSCommand.GET_SCHEDULES_PREPARATION_STATUS));
                }
                else if (jsonStatus1.Status != RVOSStatusType.SUCCESS)
                {
                    throw new RVOSDrataraDeviceException(jsonStatus1);
                }

                BinaryRVOSResponse response2 = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.GET_SCHEDULES)) as BinaryRVOSResponse;
                var config = new RVOSConfiguration();
                config.IV = response2.IV;
                config.Key = _key;
                config.Decrypt(response2.Response);
                return config.Schedules;
            }
            catch (Exception ex)
            {
                _logger.Error($"GetSchedules() => {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Same prepare, poll, fetch order, but the payload decrypts into RVOSDeviceParameters
        /// rather than a configuration object.
        /// </summary>
        public RVOSDeviceParameters GetParameters()
        {
            try
            {
                JsonRVOSResponse response1 = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.PREPARE_PARAMETERS)) as JsonRVOSResponse;
                RVOSStatus jsonStatus1 = new RVOSStatus(response1.Document);
                if (jsonStatus1.Status == RVOSStatusType.PROCESSING)
                {
                    HandleLongLastingProcess(new RVOSCommandFrame(_authentication, RVOSCommand.GET_PARAMETERS_PREPARATION_STATUS));
                }
                else if (jsonStatus1.Status != RVOSStatusType.SUCCESS)
                {
                    throw new RVOSDrataraDeviceException(jsonStatus1);
                }

                BinaryRVOSResponse response2 = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.GET_PARAMETERS)) as BinaryRVOSResponse;
                var parameters = new RVOSDeviceParameters();
                parameters.IV = response2.IV;
                parameters.Key = _key;
                parameters.Decrypt(response2.Response);

                return parameters;
            }
            catch (Exception ex)
            {
                _logger.Error($"GetParameters() => {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Same prepare, poll, fetch order; the whole decrypted configuration is returned.
        /// </summary>
        public RVOSConfiguration GetConfiguration()
        {
            try
            {
                JsonRVOSResponse response1 = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.PREPARE_CONFIGURATION)) as JsonRVOSResponse;
                RVOSStatus jsonStatus1 = new RVOSStatus(response1.Document);
                if (jsonStatus1.Status == RVOSStatusType.PROCESSING)
                {
                    HandleLongLastingProcess(new RVOSCommandFrame(_authentication, RVOSCommand.GET_CONFIGURATION_PREPARATION_STATUS));
                }
                else if (jsonStatus1.Status != RVOSStatusType.SUCCESS)
                {
                    throw new RVOSDrataraDeviceException(jsonStatus1);
                }

                BinaryRVOSResponse response2 = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.GET_CONFIGURATION)) as BinaryRVOSResponse;
                var configuration = new RVOSConfiguration();
                configuration.IV = response2.IV;
                configuration.Key = _key;
                configuration.Decrypt(response2.Response);
                return configuration;
            }
            catch (Exception ex)
            {
                _logger.Error($"GetConfiguration() => {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Changes the caller's object in place: its IV is replaced by a fresh one and its Key is
        /// set to the device key before the encrypted bytes are taken for upload.
        /// </summary>
        public bool SetConfiguration(RVOSConfiguration configuration)
        {
            try
            {
                configuration.IV = CreateIV();
                configuration.Key = _key;

                // The reply to the upload itself is not read: a failed upload throws, and
                // otherwise the status from the following command decides the outcome.
                SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.SET_CONFIGURATION, configuration.GetEncryptedBytesWithHeader));

                // The first status comes from DECOMPOSE_CONFIGURATION, while any further polling
                // uses SET_CONFIGURATION_STATUS.
                JsonRVOSResponse response = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.DECOMPOSE_CONFIGURATION)) as JsonRVOSResponse;
                RVOSStatus jsonStatus = new RVOSStatus(response.Document);

                if (jsonStatus.Status == RVOSStatusType.PROCESSING)
                {
                    HandleLongLastingProcess(new RVOSCommandFrame(_authentication, RVOSCommand.SET_CONFIGURATION_STATUS));
                }
                else if (jsonStatus.Status != RVOSStatusType.SUCCESS)
                {
                    throw new RVOSDrataraDeviceException(jsonStatus);
                }
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error($"SetConfiguration() => {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// The upload's reply is not read, but a failed upload throws. Success is judged from
        /// SET_CREDENTIAL_STATUS, which is polled while it reports PROCESSING.
        /// </summary>
        public bool SetCredential(RVOSCredential credential)
        {
            try
            {
                // Changes the caller's credential in place, giving it a fresh IV and the device
                // key ahead of the upload.
                credential.IV = CreateIV();
                credential.Key = _key;
                SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.SET_CREDENTIAL, credential.GetEncryptedBytesWithHeader));

                JsonRVOSResponse response = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.SET_CREDENTIAL_STATUS)) as JsonRVOSResponse;
                RVOSStatus jsonStatus = new RVOSStatus(response.Document);

                if (jsonStatus.Status == RVOSStatusType.PROCESSING)
                {
                    HandleLongLastingProcess(new RVOSCommandFrame(_authentication, RVOSCommand.SET_CREDENTIAL_STATUS));
                }
                else if (jsonStatus.Status != RVOSStatusType.SUCCESS)
                {
                    throw new RVOSDrataraDeviceException(jsonStatus);
                }
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error($"SetCredential() => {ex.Message}");
                throw;
            }

        }

        /// <summary>
        /// Changes the caller's blacklist in place in the same way as the other uploads. The first
        /// status check and the polling both use SET_BLACKLIST_STATUS.
        /// </summary>
        public bool SetBlacklist(RVOSBlacklist blacklist)
        {
            try
            {
                blacklist.IV = CreateIV();
                blacklist.Key = _key;

                SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.SET_BLACKLIST, blacklist.GetEncryptedBytesWithHeader));

                JsonRVOSResponse response = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.SET_BLACKLIST_STATUS)) as JsonRVOSResponse;
                RVOSStatus jsonStatus = new RVOSStatus(response.Document);

                if (jsonStatus.Status == RVOSStatusType.PROCESSING)
                {
                    HandleLongLastingProcess(new RVOSCommandFrame(_authentication, RVOSCommand.SET_BLACKLIST_STATUS));
                }
                else if (jsonStatus.Status != RVOSStatusType.SUCCESS)
                {
                    throw new RVOSDrataraDeviceException(jsonStatus);
                }
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error($"SetBlacklist() => {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// A schedule list has no IV or Key of its own, so the device key and a fresh IV are handed
        /// straight to GetBytes, and the IV is kept nowhere else in this method.
        /// </summary>
        public bool SetSchedules(IList<RVOSSchedule> schedules)
        {
            try
            {
                byte[] iv = CreateIV();
                byte[] bytes = schedules.GetBytes(_key, iv);

                SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.SET_SCHEDULES, bytes));

                // Success is judged from SET_SCHEDULES_STATUS, which is polled while it reports
                // PROCESSING; only SUCCESS returns true.
                JsonRVOSResponse response = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.SET_SCHEDULES_STATUS)) as JsonRVOSResponse;
                RVOSStatus jsonStatus = new RVOSStatus(response.Document);

                if (jsonStatus.Status == RVOSStatusType.PROCESSING)
                {
                    HandleLongLastingProcess(new RVOSCommandFrame(_authentication, RVOSCommand.SET_SCHEDULES_STATUS));
                }
                else if (jsonStatus.Status != RVOSStatusType.SUCCESS)
                {
                    throw new RVOSDrataraDeviceException(jsonStatus);
                }
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error($"SetSchedules() => {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Changes the caller's parameters object in place (fresh IV, device key) and judges
        /// success from SET_PARAMETERS_STATUS, just like the other uploads.
        /// </summary>
        public bool SetParameters(RVOSDeviceParameters parameters)
        {
            try
            {
                parameters.IV = CreateIV();
                parameters.Key = _key;

                SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.SET_PARAMETERS, parameters.GetEncryptedBytesWithHeader));

                JsonRVOSResponse response = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.SET_PARAMETERS_STATUS)) as JsonRVOSResponse;
                RVOSStatus jsonStatus = new RVOSStatus(response.Document);

                if (jsonStatus.Status == RVOSStatusType.PROCESSING)
                {
                    HandleLongLastingProcess(new RVOSCommandFrame(_authentication, RVOSCommand.SET_PARAMETERS_STATUS));
                }
                else if (jsonStatus.Status != RVOSStatusType.SUCCESS)
                {
                    throw new RVOSDrataraDeviceException(jsonStatus);
                }
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error($"SetParameters() => {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Removal is an upload: an empty credential whose File.Index is uid is sent with
        /// SET_CREDENTIAL through GetEncryptedEmptyBytesWithHeader, and the result is judged by
        /// SET_CREDENTIAL_STATUS as in SetCredential. The credential is built before the try block,
        /// so an exception from its constructor is not logged here.
        /// </summary>
        public bool RemoveCredential(uint uid)
        {
            RVOSCredential credential = new RVOSCredential();
            try
            {
                credential.IV = CreateIV();
                credential.Key = _key;

                // The index alone says which stored credential the empty payload replaces.
                credential.File.Index = uid;
                SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.SET_CREDENTIAL, credential.GetEncryptedEmptyBytesWithHeader));

                JsonRVOSResponse response = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.SET_CREDENTIAL_STATUS)) as JsonRVOSResponse;
                RVOSStatus jsonStatus = new RVOSStatus(response.Document);

                if (jsonStatus.Status == RVOSStatusType.PROCESSING)
                {
                    HandleLongLastingProcess(new RVOSCommandFrame(_authentication, RVOSCommand.SET_CREDENTIAL_STATUS));
                }
                else if (jsonStatus.Status != RVOSStatusType.SUCCESS)
                {
                    throw new RVOSDrataraDeviceException(jsonStatus);
                }
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error($"RemoveCredential() => {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Starts a search for bus devices, polls COMMAND_DEVICES_SEARCH_STATUS while it reports
        /// PROCESSING, and returns true only once the status is SUCCESS.
        /// </summary>
        public bool SearchBusDevices()
        {
            try
            {
                JsonRVOSResponse response = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_DEVICES_SEARCH)) as JsonRVOSResponse;
                RVOSStatus jsonStatus = new RVOSStatus(response.Document);

                if (jsonStatus.Status == RVOSStatusType.PROCESSING)
                {
                    HandleLongLastingProcess(new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_DEVICES_SEARCH_STATUS));
                }
                else if (jsonStatus.Status != RVOSStatusType.SUCCESS)
                {
                    throw new RVOSDrataraDeviceException(jsonStatus);
                }
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error($"SearchBusDevices() => {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// A single binary fetch with no prepare or status step; the reply is decrypted with its
        /// own IV and the device key into RVOSBusDevices.
        /// </summary>
        public RVOSBusDevices GetBusDevices()
        {
            try
            {
                var response = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_GET_DEVICES)) as BinaryRVOSResponse;
                RVOSBusDevices busDevices = new RVOSBusDevices();
                busDevices.IV = response.IV;
                busDevices.Key = _key;
                busDevices.Decrypt(response.Response);
                return busDevices;
            }
            catch (Exception ex)
            {
                _logger.Error($"GetBusDevices() => {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Sends one command and accepts only an immediate SUCCESS; there is no polling, so a
        /// PROCESSING reply also throws.
        /// </summary>
        public bool Break()
        {
            try
            {
                JsonRVOSResponse response = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_BREAK)) as JsonRVOSResponse;
                RVOSStatus jsonStatus = new RVOSStatus(response.Document);

                if (jsonStatus.Status != RVOSStatusType.SUCCESS)
                    throw new RVOSDrataraDeviceException(jsonStatus);
            }
            catch (Exception ex)
            {
                _logger.Error($"Break() => {ex.Message}");
                throw;
            }
            return true;
        }

        /// <summary>
        /// Like Break: one command, no polling, and any status other than SUCCESS throws.
        /// </summary>
        public bool Switch()
        {
            try
            {
                JsonRVOSResponse response = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_SWITCH)) as JsonRVOSResponse;
                RVOSStatus jsonStatus = new RVOSStatus(response.Document);

                if (jsonStatus.Status != RVOSStatusType.SUCCESS)
                    throw new RVOSDrataraDeviceException(jsonStatus);
            }
            catch (Exception ex)
            {
                _logger.Error($"Switch => {ex.Message}");
                throw;
            }
            return true;
        }

        /// <summary>
        /// Like Break: one command, no polling, and any status other than SUCCESS throws.
        /// </summary>
        public bool Restart()
        {
            try
            {
                JsonRVOSResponse response = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_RESTART)) as JsonRVOSResponse;
                RVOSStatus jsonStatus = new RVOSStatus(response.Document);

                if (jsonStatus.Status != RVOSStatusType.SUCCESS)
                    throw new RVOSDrataraDeviceException(jsonStatus);
            }
            catch (Exception ex)
            {
                _logger.Error($"Restart => {ex.Message}");
                throw;
            }
            return true;
        }

        public bool SetTime(DateTime dateTime)
        {
            try
            {
                // DateTimeOffset takes a zero offset for a UTC value and the local offset for a
                // Local or Unspecified value. The result in Unix seconds is sent as decimal text;
                // for example, 1970-01-01 00:01:40 UTC is sent as "100".
                long time = new DateTimeOffset(dateTime).ToUnixTimeSeconds();
                JsonRVOSResponse response = SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.SET_TIME, $"{time}")) as JsonRVOSResponse;
                RVOSStatus jsonStatus = new RVOSStatus(response.Document);

                if (jsonStatus.Status != RVOSStatusType.SUCCESS)
                    throw new RVOSDrataraDeviceException(jsonStatus);
            }
            catch (Exception ex)
            {
                _logger.Error($"SetTime() => {ex.Message}");
                throw;
            }
            return true;
        }

        /// <summary>
        /// The upload's reply is not inspected; true means only that the send did not throw.
        /// </summary>
        public bool SendFirmware(byte[] firmwareBytes)
        {
            try
            {
                SendWithLock(new RVOSCommandFrame(_authentication, RVOSCommand.SEND_FIRMWARE, firmwareBytes));
            }
            catch (Exception ex)
            {
                _logger.Error($"SendFirmware() => {ex.Message}");
                throw;
            }
            return true;
        }

        /// <summary>
        /// Retrieves user identifier from credential identifier
        /// </summary>
        /// <param name="credentialId"></param>
        /// <returns></returns>
        public uint GetUserIdentifierByCredentialId(uint credentialId)
        {
            uint userIdentifier;
            try
            {
                // Asks the device to map a credential identifier to a user identifier through a
                // JSON reply.
                JsonRVOSResponse response = SendWithLock(
                    new RVOSCommandFrame(_authentication, RVOSCommand.GET_USER_IDENTIFIER, credentialId))
                as JsonRVOSResponse;

                JsonElement root = response.Document.RootElement;
                // Both exist and uid must be present in the reply even when exist is false,
                // because uid is read before the check; a false exist then throws instead of
                // returning a value.
                bool exist = root.GetProperty("exist").GetBoolean();
                userIdentifier = root.GetProperty("uid").GetUInt32();
                if (!exist)
                {
                    throw new RVOSDrataraDeviceException("User ID not existing");
                }       
            }
            catch (Exception ex)
            {
                _logger.Error($"GetUserIdentifier() => {ex.Message}");
                throw;
            }
            return userIdentifier;
        }

        public bool ClearUserAntiPassbackTable(uint uid)
        {
            // Plain API text is a two-digit prefix followed by the argument in lowercase hex, at
            // least four digits wide; for example, uid 26 gives "01001a". Values above 0xffff
            // produce more digits.
            string command = $"01{uid, 4:x4}";
            try
            {
                JsonRVOSResponse response = SendWithLock(
                    new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_API_PLAIN, command))
                as JsonRVOSResponse;
                RVOSStatus jsonStatus = new RVOSStatus(response.Document);
                if (jsonStatus.Status != RVOSStatusType.SUCCESS)
                    throw new RVOSDrataraDeviceException(jsonStatus);
            }
            catch (Exception ex)
            {
                _logger.Error($"ClearUserAntiPassbackTable() => {ex.Message}");
                throw;
            }
            return true;
        }

        /// <summary>
        /// Sends the prefix alone, with no argument, and reads count from the reply; a count that
        /// does not fit a uint makes GetUInt32 throw.
        /// </summary>
        public uint GetLocalAttendanceZonePresenceCount()
        {
            string command = $"02";
            uint presenceCount;
            try
            {
                JsonRVOSResponse response = SendWithLock(
                new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_API_PLAIN, command))
                as JsonRVOSResponse;
                presenceCount = response.Document.RootElement.GetProperty("count").GetUInt32();
            }
            catch (Exception ex)
            {
                _logger.Error($"GetLocalAttendanceZonePresenceCount() => {ex.Message}");
                throw;
            }
            return presenceCount;
        }

        public bool SetLocalAttendanceZonePresenceCount(uint count)
        {
            // The count is written as at least four lowercase hex digits after the prefix; for
            // example, count 300 gives "03012c".
            string command = $"03{count, 4:x4}";
            try
            {
                JsonRVOSResponse response = SendWithLock(
                new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_API_PLAIN, command))
                as JsonRVOSResponse;
                RVOSStatus jsonStatus = new RVOSStatus(response.Document);
                if (jsonStatus.Status != RVOSStatusType.SUCCESS)
                    throw new RVOSDrataraDeviceException(jsonStatus);
            }
            catch (Exception ex)
            {
                _logger.Error($"SetLocalAttendanceZonePresenceCount() => {ex.Message}");
                throw;
            }
            return true;
        }

        public bool IsAlarmZoneArmed()
        {
            // Prefix-only query whose reply must carry a boolean armed property.
            string command = $"04";
            bool isArmed;
            try
            {
                JsonRVOSResponse response = SendWithLock(
                    new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_API_PLAIN, command))
                as JsonRVOSResponse;
                isArmed = response.Document.RootElement.GetProperty("armed").GetBoolean();
            }
            catch (Exception ex)
            {
                _logger.Error($"IsAlarmZoneArmed() => {ex.Message}");
                throw;
            }
            return isArmed;
        }

        public bool IsAccessDoorArmed(uint accessDoorNumber)
        {
            // The door number is written as at least two lowercase hex digits; for example, door 5
            // gives "0505" and door 12 gives "050c".
            string command = $"05{accessDoorNumber:x2}";
            bool isArmed;
            try
            {
                JsonRVOSResponse response = SendWithLock(
                    new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_API_PLAIN, command))
                as JsonRVOSResponse;
                isArmed = response.Document.RootElement.GetProperty("armed").GetBoolean();
            }
            catch (Exception ex)
            {
                _logger.Error($"IsAccessDoorArmed() => {ex.Message}");
                throw;
            }
            return isArmed;
        }

        public bool IsInterlockOccupied(uint accessDoorNumber)
        {
            // Same door format as IsAccessDoorArmed with its own prefix; the answer is read from
            // occupied.
            string command = $"06{accessDoorNumber:x2}";
            bool isOccupied;
            try
            {
                JsonRVOSResponse response = SendWithLock(
                    new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_API_PLAIN, command))
                as JsonRVOSResponse;
                isOccupied = response.Document.RootElement.GetProperty("occupied").GetBoolean();
            }
            catch (Exception ex)
            {
                _logger.Error($"IsInterlockOccupied() => {ex.Message}");
                throw;
            }
            return isOccupied;
        }

        public bool IsInFailureMode()
        {
            // Prefix-only query; the answer is read from the boolean failure property.
            string command = $"07";
            bool isInFailureMode;
            try
            {
                JsonRVOSResponse response = SendWithLock(
                    new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_API_PLAIN, command))
                as JsonRVOSResponse;
                isInFailureMode = response.Document.RootElement.GetProperty("failure").GetBoolean();
            }
            catch (Exception ex)
            {
                _logger.Error($"IsInFailureMode() => {ex.Message}");
                throw;
            }
            return isInFailureMode;
        }

        public RVOSApiLastLogin GetUserLastLoginDetails(uint uid)
        {
            // Same four-digit uid format as ClearUserAntiPassbackTable; the uid and the reply
            // document together build the returned RVOSApiLastLogin.
            string command = $"08{uid, 4:x4}";
            RVOSApiLastLogin login;
            try
            {
                JsonRVOSResponse response = SendWithLock(
                    new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_API_PLAIN, command))
                as JsonRVOSResponse;
                login = new RVOSApiLastLogin(uid, response.Document);
            }
            catch (Exception ex)
            {
                _logger.Error($"GetUserLastLoginDetails() => {ex.Message}");
                throw;
            }
            return login;
        }

        public IList<RVOSApiLastLogin> GetLastLoginTable()
        {
            // Uses the binary API form of the command, so the reply is an encrypted payload rather
            // than JSON.
            string command = $"09";
            RVOSApiLastLoginTable table;
            try
            {
                BinaryRVOSResponse response = SendWithLock(
                    new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_API_BINARY, command))
                as BinaryRVOSResponse;
                // The table is decrypted with the reply's IV and the device key, and only its
                // Table list is returned.
                table = new RVOSApiLastLoginTable();
                table.Key = _key;
                table.IV = response.IV;
                table.Decrypt(response.Response);
            }
            catch (Exception ex)
            {
                _logger.Error($"GetLastLoginTable() => {ex.Message}");
                throw;
            }
            return table.Table;
        }

        public bool SetVirtualInput(uint accessDoorNumber, uint functionNumber)
        {
            // A four-character prefix, then the door in two hex digits and the function in four;
            // for example, door 2 and function 5 give "0a01020005".
            string command = $"0a01{accessDoorNumber, 2:x2}{functionNumber, 4:x4}";
            try
            {
                JsonRVOSResponse response = SendWithLock(
                    new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_API_PLAIN, command))
                as JsonRVOSResponse;
                RVOSStatus jsonStatus = new RVOSStatus(response.Document);
                if (jsonStatus.Status != RVOSStatusType.SUCCESS)
                    throw new RVOSDrataraDeviceException(jsonStatus);
            }
            catch (Exception ex)
            {
                _logger.Error($"SetVirtualInput() => {ex.Message}");
                throw;
            }
            return true;
        }

        public bool ClearVirtualInput(uint accessDoorNumber, uint functionNumber)
        {
            // Same layout as SetVirtualInput, but with "0a00" as the prefix; for example, door 2
            // and function 5 give "0a00020005".
            string command = $"0a00{accessDoorNumber, 2:x2}{functionNumber, 4:x4}";
            try
            {
                JsonRVOSResponse response = SendWithLock(
                    new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_API_PLAIN, command))
                as JsonRVOSResponse;
                RVOSStatus jsonStatus = new RVOSStatus(response.Document);
                if (jsonStatus.Status != RVOSStatusType.SUCCESS)
                    throw new RVOSDrataraDeviceException(jsonStatus);
            }
            catch (Exception ex)
            {
                _logger.Error($"ClearVirtualInput() => {ex.Message}");
                throw;
            }
            return true;
        }

        public bool EnterAccessDoorToBlockingMode(uint accessDoorNumber)
        {
            // Door in at least two lowercase hex digits after the prefix; for example, door 3
            // gives "0b03". Any status other than SUCCESS throws.
            string command = $"0b{accessDoorNumber, 2:x2}";
            try
            {
                JsonRVOSResponse response = SendWithLock(
                    new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_API_PLAIN, command))
                as JsonRVOSResponse;
                RVOSStatus jsonStatus = new RVOSStatus(response.Document);
                if (jsonStatus.Status != RVOSStatusType.SUCCESS)
                    throw new RVOSDrataraDeviceException(jsonStatus);
            }
            catch (Exception ex)
            {
                _logger.Error($"EnterAccessDoorToBlockingMode() => {ex.Message}");
                throw;
            }
            return true;
        }

        public bool LeaveAccessDoorFromBlockingMode(uint accessDoorNumber)
        {
            // Same door format with the "0c" prefix; for example, door 3 gives "0c03".
            string command = $"0c{accessDoorNumber, 2:x2}";
            try
            {
                JsonRVOSResponse response = SendWithLock(
                    new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_API_PLAIN, command))
                as JsonRVOSResponse;
                RVOSStatus jsonStatus = new RVOSStatus(response.Document);
                if (jsonStatus.Status != RVOSStatusType.SUCCESS)
                    throw new RVOSDrataraDeviceException(jsonStatus);
            }
            catch (Exception ex)
            {
                _logger.Error($"LeaveAccessDoorFromBlockingMode() => {ex.Message}");
                throw;
            }
            return true;
        }

        public bool EnterAccessDoorToOfficeMode(uint accessDoorNumber)
        {
            // Same door format with the "0d" prefix; for example, door 10 gives "0d0a".
            string command = $"0d{accessDoorNumber, 2:x2}";
            try
            {
                JsonRVOSResponse response = SendWithLock(
                    new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_API_PLAIN, command))
                as JsonRVOSResponse;
                RVOSStatus jsonStatus = new RVOSStatus(response.Document);
                if (jsonStatus.Status != RVOSStatusType.SUCCESS)
                    throw new RVOSDrataraDeviceException(jsonStatus);
            }
            catch (Exception ex)
            {
                _logger.Error($"EnterAccessDoorToOfficeMode() => {ex.Message}");
                throw;
            }
            return true;
        }

        public bool LeaveAccessDoorFromOfficeMode(uint accessDoorNumber)
        {
            // Same door format with the "0e" prefix; for example, door 10 gives "0e0a".
            string command = $"0e{accessDoorNumber, 2:x2}";
            try
            {
                JsonRVOSResponse response = SendWithLock(
                    new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_API_PLAIN, command))
                as JsonRVOSResponse;
                RVOSStatus jsonStatus = new RVOSStatus(response.Document);
                if (jsonStatus.Status != RVOSStatusType.SUCCESS)
                    throw new RVOSDrataraDeviceException(jsonStatus);
            }
            catch (Exception ex)
            {
                _logger.Error($"LeaveAccessDoorFromOfficeMode() => {ex.Message}");
                throw;
            }
            return true;
        }

        /// <summary>
        /// Returns the events from firstIndex through lastIndex, both inclusive, in order. The
        /// range is checked against the device's event counters, turned into file numbers and entry
        /// offsets, and each needed file is fetched and decrypted separately.
        /// </summary>
        public IList<RVOSEventLogEntry> GetEventLogEntries(uint firstIndex, uint lastIndex)
        {
            List<RVOSEventLogEntry> eventLogEntries;
            try
            {
                // look up for event log count
                JsonRVOSResponse response = SendWithLock(
                    new RVOSCommandFrame(_authentication, RVOSCommand.COMMAND_EVENTLOG_DETAILS))
                as JsonRVOSResponse;
                // These details supply Index, MaxEvents, Head and EventEntriesPerFile, and all the
                // range checks and the file arithmetic below depend on them.
                var eventNotificationMessage = new EventNotificationMessage(response.Document);

                uint firstEventIndex = firstIndex;
                uint lastEventIndex = lastIndex;

                // validate indexes
                if (firstIndex > lastIndex)
                {
                    // Equal indexes are allowed and read a single entry.
                    throw new RVOSDrataraDeviceException("First index value should be lower than last index value");
                }

                // The highest valid index is Index * MaxEvents + Head. For example, with MaxEvents
                // 1000, Index 2 and Head 150, that is 2150, so firstIndex 2151 throws.
                if (firstIndex > eventNotificationMessage.Index * eventNotificationMessage.MaxEvents + eventNotificationMessage.Head)
                {
                    throw new RVOSDrataraDeviceException(
                    "Selected event first index value is higher than current index value");
                }

                if (lastIndex > eventNotificationMessage.Index * eventNotificationMessage.MaxEvents + eventNotificationMessage.Head)
                {
                    throw new RVOSDrataraDeviceException(
                    "Selected event last index value is higher than current index value");
                }

                // When Index is above zero, indexes below Index * MaxEvents are rejected; in the
                // example that bound is 2000. When Index is zero, only the upper bound applies.
                if (eventNotificationMessage.Index > 0 && firstIndex < eventNotificationMessage.Index * eventNotificationMessage.MaxEvents)
                {
                    throw new RVOSDrataraDeviceException(
                    "Selected first event index value is lower than oldest event index value");
                }

                if (eventNotificationMessage.Index > 0 && lastIndex < eventNotificationMessage.Index * eventNotificationMessage.MaxEvents)
                {
                    throw new RVOSDrataraDeviceException(
                        "Selected last event index value is lower than oldest event index value");
                }

                // Subtracting Index * MaxEvents turns absolute indexes into positions in the
                // current storage; in the example, 2010 and 2140 become 10 and 140.
                if (eventNotificationMessage.Index > 0)
                {
                    // update event indexes
                    firstEventIndex = (uint)(firstIndex - eventNotificationMessage.Index * eventNotificationMessage.MaxEvents);
                    lastEventIndex = (uint)(lastIndex - eventNotificationMessage.Index * eventNotificationMessage.MaxEvents);
                }

                // determine file ids to read
                var fileIndexStart = (uint)(firstEventIndex / eventNotificationMessage.EventEntriesPerFile);
                var fileIndexEnd = (uint)(lastEventIndex / eventNotificationMessage.EventEntriesPerFile);

                // determine indexes of the first and the last event log entry to read
                var eventEntriesIndexStart = (uint)(firstEventIndex % eventNotificationMessage.EventEntriesPerFile);
                var eventEntriesIndexEnd = (uint)(lastEventIndex % eventNotificationMessage.EventEntriesPerFile);

                // Inclusive file count; in the example it is 3.
                var filesToReadCount = fileIndexEnd - fileIndexStart + 1;

                eventLogEntries = new List<RVOSEventLogEntry>();

                BinaryRVOSResponse binaryResponse;
                RVOSEventLog eventLog;
                // When the range lies inside one file, only entries from the start offset through
                // the end offset are copied, and no progress event is raised.
                if (fileIndexStart == fileIndexEnd)
                {
                    // read one file with event logs
                    uint eventIndex = fileIndexStart;
                    // The file number goes in as the command argument, and each reply carries its
                    // own IV for decryption.
                    binaryResponse = SendWithLock(
                        new RVOSCommandFrame(_authentication, RVOSCommand.GET_EVENTLOG_ENTRIES, eventIndex))
                    as BinaryRVOSResponse;

                    eventLog = new RVOSEventLog();
                    eventLog.Key = _key;
                    eventLog.IV = binaryResponse.IV;
                    eventLog.Decrypt(binaryResponse.Response);

                    for (int i = (int)eventEntriesIndexStart; i <= eventEntriesIndexEnd; i++)
                    {
                        eventLogEntries.Add(eventLog.Entries[i]);
                    }
                }
                else
                {
                    // read multiple files with event logs
                    for (uint eventIndex = fileIndexStart; eventIndex <= fileIndexEnd; eventIndex++)
                    {
                        // Each file is requested and decrypted on its own, using the IV from its
                        // own reply.
                        binaryResponse = SendWithLock(
                        new RVOSCommandFrame(_authentication, RVOSCommand.GET_EVENTLOG_ENTRIES, eventIndex))
                        as BinaryRVOSResponse;

                        eventLog = new RVOSEventLog();
                        eventLog.Key = _key;
                        eventLog.IV = binaryResponse.IV;
                        eventLog.Decrypt(binaryResponse.Response);

                        // The first file contributes entries from the start offset to its end, the
                        // last file contributes entries 0 through the end offset, and every file
                        // in between contributes all of its entries.
                        if (eventIndex == fileIndexStart)
                        {
                            for (int i = (int)eventEntriesIndexStart; i < eventLog.Entries.Count; i++)
                            {
                                eventLogEntries.Add(eventLog.Entries[i]);
                            }
                        }
                        else if (eventIndex == fileIndexEnd)
                        {
                            for (int i = 0; i <= eventEntriesIndexEnd; i++)
                            {
                                eventLogEntries.Add(eventLog.Entries[i]);
                            }
                        }
                        else
                        {
                            eventLogEntries.AddRange(eventLog.Entries);
                        }
                        // Progress is the share of the range's files read so far, so it reaches 100
                        // on the last file; filesToReadCount is at least 2 here.
                        InvokeEventLogReadProgressChanged((int)(((eventIndex - fileIndexStart + 1) * 100) / filesToReadCount));
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"GetEventLogEntries() => {ex.Message}");
                throw;
            }
            return eventLogEntries;
        }

        #endregion IRVOSDrataraDevice implementation

        #region IDrataraDevice implementation

        /// <summary>
        /// Taken from the factory's static device info, so it is the same for every instance.
        /// </summary>
        public string FullName => RVOSDrataraDeviceFactory.DeviceInfo.FullName;

        /// <summary>
        /// Builds a new object on each read; the key becomes uppercase hex with no separators, so
        /// bytes 0A and FF give "0AFF", and a null key gives an empty byte array instead.
        /// </summary>
        public IConnectionParameters ConnectionParameters => new RVOSConnectionParameters(_address, _port, _user, _password, BitConverter.ToString(_key ?? new byte[0]).Replace("-", string.Empty));

        /// <summary>
        /// The device's signature is its firmware version.
        /// </summary>
        public string GetSygnature() => GetVersion();

        /// <summary>
        /// False before Connect has created a client; after that it reflects the client's
        /// IsConnected.
        /// </summary>
        public bool IsOpen() => _rvosClient != null && _rvosClient.IsConnected;

        /// <summary>
        /// Authenticates with the key, then reads the whole configuration.
        /// </summary>
        public IConfiguration ReadConfiguration()
        {
            // A false result from Authenticate becomes an exception, and exceptions thrown inside
            // Authenticate propagate unchanged, so the configuration is read only after
            // verification succeeds.
            if (!Authenticate())
                throw new RVOSDrataraDeviceException("The device refused the key.");
            return GetConfiguration();
        }

        #endregion IDrataraDevice implementation

        #region IDisposable implementation

        /// <summary>
        /// Makes a second Dispose call do nothing.
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// Disconnects only when called from Dispose, that is, when disposing is true; the flag is
        /// set in either case.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Disconnect();
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// Disconnects through Dispose(true); the client is not replaced, so the object should not
        /// be used afterwards unless Connect is called again.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion IDisposable implementation
    }
}
