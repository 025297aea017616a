namespace Dratara.Infrastructure.Device.RVOS
{
    /// <summary>
    /// Výčtový typ terminálu posledného vstupu
    /// </summary>
    public enum RVOSApiLastLoginTerminal
    {
        /// <summary>
        /// UNDEFINED is the default value 0.
        /// </summary>
        UNDEFINED,
        IN,
        OUT
    }
}
