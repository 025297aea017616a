/*
 * Talks to a device over FTP, where each command frame is either downloaded from or uploaded to
 * the path it names. The constructor opens the connection at once, and every method works on the
 * one _ftp client made there. SendCommand routes by CommandDirection. A retrieve downloads the
 * file, parses it into the shared response frame and has the factory build a typed response, while
 * a store uploads the payload and returns nothing on success. Download progress, when the command
 * asks for it, is passed on through FileTransferProgressChanged.
 */
using FluentFTP;
using NLog;
using Dratara.Infrastructure.Device.RVOS.Client;
using Dratara.Infrastructure.Device.RVOS.Frame.Command;
using Dratara.Infrastructure.Device.RVOS.Frame.Command.Enumerations;
using Dratara.Infrastructure.Device.RVOS.Frame.Response.Base;
using Dratara.Infrastructure.Device.RVOS.Frame.Response.Frame;
using Dratara.Infrastructure.Device.RVOS.Objects;
using System;

namespace Dratara.Infrastructure.Device.RVOS.Client
{
    public class RVOSClient : IDisposable
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly string _address;
        private readonly int _port;
        private readonly string _user;
        private readonly string _password;
        /// <summary>
        /// Assigned only by OpenConnection, which runs from the constructor; Disconnect keeps the
        /// instance, and nothing here connects it again.
        /// </summary>
        private FtpClient _ftp;

        private readonly RVOSResponseFactory _responseFactory = new RVOSResponseFactory();
        /// <summary>
        /// One frame is reused by every retrieve: each download is parsed into it just before the
        /// factory reads it.
        /// </summary>
        private RVOSResponseFrame _responseFrame = new RVOSResponseFrame();

        public RVOSClient(string address, int port, string user, string password)
        {
            _address = address;
            _port = port;
            _user = user;
            _password = password;

            // A failed connect propagates out of the constructor unchanged, so no client is
            // returned in that case.
            try
            {
                OpenConnection();
            }
            catch
            {
                throw;
            }
        }

        public event EventHandler<FileTransferProgressChangedEventArgs> FileTransferProgressChanged;

        public void InvokeFileTransferProgressChanged(int progress)
        {
            if (FileTransferProgressChanged != null)
            {
                FileTransferProgressChanged.Invoke(this, new FileTransferProgressChangedEventArgs(progress));
            }
        }

        /// <summary>
        /// A null result means either a successful store or a failed retrieve; a failed store
        /// throws instead.
        /// </summary>
        public RVOSResponse SendCommand(IRVOSCommandFrame command)
        {
            switch (command.CommandDirection)
            {
                case RVOSCommandDirection.RETRIEVE:
                    {
                        try
                        {
                            byte[] data = new byte[4096];

                            var fileProgress = new Action<FtpProgress>((p) =>
                            {
                                // Negative progress values and commands without ShowProgress are
                                // skipped; the cast truncates, so 42.7 is reported as 42.
                                if (p.Progress >= 0 && command.ShowProgress == true)
                                {
                                    InvokeFileTransferProgressChanged((int)p.Progress);
                                }
                            });

                            var status = _ftp.DownloadBytes(out data, command.Path, 0, fileProgress);

                            _responseFrame.Parse(data);
                            var response = _responseFactory.Create(command, _responseFrame);

                            return response;
                        }
                        catch (Exception exc)
                        {
                            // The error is only logged at trace level; control then falls through
                            // to the final return, so a failed retrieve yields null.
                            _logger.Trace("SendCommand => " + exc.Message);
                        }
                    }
                    break;
                case RVOSCommandDirection.STORE:
                    {
                        try
                        {
                            var status = _ftp.UploadBytes(command.Payload, command.Path);
                            if (status != FtpStatus.Success)
                            {
                                throw new RVOSDrataraDeviceException($"Upload to {command.Path} failed: {status}");
                            }

                            // A store command returns null once the upload succeeded; a failed
                            // upload throws.
                            return null;
                        }
                        catch (Exception exc)
                        {
                            _logger.Trace("SendCommand => " + exc.Message);
                            throw;
                        }
                    }
            }

            // Reached after a failed retrieve, or when the direction matches neither case.
            return null;
        }

        public bool IsConnected => _ftp != null && _ftp.IsConnected;

        public void Dispose()
        {
            _ftp.Dispose();
        }

        public void Disconnect()
        {
            _ftp.Disconnect();
        }

        private void OpenConnection()
        {
            // Uses passive, binary transfers with 2000 ms connect and read timeouts, so a device
            // that stays silent longer makes the call fail.
            _ftp = new FtpClient(_address, _user, _password)
            {
                Port = _port,
                Config = {
                DataConnectionType = FtpDataConnectionType.PASV,
                DownloadDataType = FtpDataType.Binary,
                UploadDataType = FtpDataType.Binary,
                ConnectTimeout = 2000, //[ms]
                DataConnectionReadTimeout = 2000, //[ms]
                ReadTimeout = 2000  //[ms]
                }
            };
            _ftp.Connect();
        }
    }
}
