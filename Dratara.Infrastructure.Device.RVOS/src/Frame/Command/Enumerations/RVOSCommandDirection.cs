namespace Dratara.Infrastructure.Device.RVOS.Frame.Command.Enumerations
{
    /// <summary>
    /// Smer príkazu
    /// </summary>
    public enum RVOSCommandDirection
    {
        /// <summary>
        /// Priebeh príkazu je v smere zo zariadenia
        /// </summary>
        RETRIEVE,

        /// <summary>
        /// Priebeh príkazu je v smere do zariadenia
        /// </summary>
        STORE
    }
}
