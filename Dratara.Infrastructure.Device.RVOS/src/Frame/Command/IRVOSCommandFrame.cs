using Dratara.Infrastructure.Device.RVOS.Frame.Command.Enumerations;

namespace Dratara.Infrastructure.Device.RVOS.Frame.Command
{
    /// <summary>
    /// Describes one file-based command: whether it is downloaded or uploaded, the remote path,
    /// and, for uploads, the payload bytes.
    /// </summary>
    public interface IRVOSCommandFrame
    {
        /// <summary>
        /// Príkaz
        /// </summary>
        RVOSCommand Command { get; }

        /// <summary>
        /// Smer príkazu
        /// </summary>
        RVOSCommandDirection CommandDirection { get; }

        /// <summary>
        /// When true, download progress is reported through FileTransferProgressChanged. Only
        /// retrieve commands use it.
        /// </summary>
        bool ShowProgress { get; }

        /// <summary>
        /// Užitočný náklad príkazu
        /// </summary>
        byte[] Payload { get; }

        /// <summary>
        /// Adresa na mieste, kam sa prenáša
        /// </summary>
        string Path { get; }
    }
}
