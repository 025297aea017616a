namespace Dratara.Infrastructure.Device.RVOS.Objects.Status
{
    /// <summary>
    /// Values are implicit and numbered from 0 in declaration order, so SUCCESS is 0 and is also
    /// the default value. Reordering members changes their numbers.
    /// </summary>
    public enum RVOSStatusType
    {
        /// <summary>
        /// Príkaz bol prijatý a spracovaný úspešne
        /// </summary>
        SUCCESS,

        /// <summary>
        /// Príkaz nebol prijatý a spracovaný
        /// </summary>
        FAILED,

        /// <summary>
        /// Príkaz bol prijatý a je v spracovaní
        /// </summary>
        PROCESSING,

        /// <summary>
        /// Príkaz nebol v danej chvíli prijatý a spracovaný, z dôvodu že systém je zaneprázdnený
        /// </summary>
        BUSY,

        /// <summary>
        /// Stav systému je k dispozícii, ale je pozastavený
        /// </summary>
        HALTED,

        /// <summary>
        /// Stav systému nie je k dispozícii – odpoveď na status neprišla.
        /// </summary>
        UNKNOWN,

        /// <summary>
        /// Stav nie je implementovaný v načítanej verzii Enumeration type
        /// </summary>
        NOT_IMPLEMENTED
    }
}
