/*
 * Declares what a Dratara device offers its callers: the connection presets and a key, then
 * connecting, authenticating and disconnecting. It covers reading and writing of credentials,
 * blacklist, schedules, parameters and configuration, and queries and commands for doors, zones,
 * virtual inputs, bus devices, time, firmware, last logins and the event log. Many operations
 * report success as a bool, and the device is IDisposable, so callers release it when done.
 */
using Dratara.Infrastructure.Device.RVOS.Communication.Objects.EventLog;
using Dratara.Infrastructure.Device.RVOS.Objects.Blacklist;
using Dratara.Infrastructure.Device.RVOS.Objects.Configuration;
using Dratara.Infrastructure.Device.RVOS.Objects.Credential;
using Dratara.Infrastructure.Device.RVOS.Objects.DeviceParameters;
using Dratara.Infrastructure.Device.RVOS.Objects.Schedule;
using System;
using System.Collections.Generic;

namespace Dratara.Infrastructure.Device.RVOS.Objects
{
    /// <summary>
    /// Inteface reprezentujúci Dratara Device
    /// </summary>
    public interface IRVOSDrataraDevice : IDisposable
    {
        #region Presets

        /// <summary>
        /// IP adresa zariadenia
        /// </summary>
        string Address { get; }

        /// <summary>
        /// Port
        /// </summary>
        int Port { get; }

        /// <summary>
        /// Používateľské meno
        /// </summary>
        string User { get; }

        /// <summary>
        /// Heslo
        /// </summary>
        string Password { get; }

        #endregion Presets

        byte[] Key { get; }

        #region GET/SET

        /// <summary>
        /// Status and version come back as strings, not as typed values.
        /// </summary>
        string GetStatus();
        string GetVersion();

        bool Connect();

        /// <summary>
        /// Unlike Connect, Disconnect returns no outcome.
        /// </summary>
        void Disconnect();

        bool Authenticate();

        RVOSCredential GetCredential(uint cid);

        RVOSBlacklist GetBlacklist();

        IList<RVOSSchedule> GetSchedules();

        RVOSDeviceParameters GetParameters();

        RVOSConfiguration GetConfiguration();

        bool SetConfiguration(RVOSConfiguration configuration);

        bool SetCredential(RVOSCredential credential);

        bool SetBlacklist(RVOSBlacklist blacklist);

        bool SetSchedules(IList<RVOSSchedule> schedules);

        bool SetParameters(RVOSDeviceParameters parameters);

        bool SearchBusDevices();

        RVOSBusDevices GetBusDevices();

        bool Break();

        bool Switch();

        bool Restart();

        bool SetTime(DateTime dateTime);

        bool SendFirmware(byte[] firmwareBytes);

        uint GetUserIdentifierByCredentialId(uint credentialId);

        bool ClearUserAntiPassbackTable(uint uid);

        uint GetLocalAttendanceZonePresenceCount();

        bool SetLocalAttendanceZonePresenceCount(uint count);

        bool IsAlarmZoneArmed();

        bool IsAccessDoorArmed(uint accessDoorNumber);

        bool IsInterlockOccupied(uint accessDoorNumber);

        bool IsInFailureMode();

        RVOSApiLastLogin GetUserLastLoginDetails(uint uid);

        IList<RVOSApiLastLogin> GetLastLoginTable();

        /// <summary>
        /// Virtual inputs are set and cleared by separate calls, each addressed by a door number
        /// and a function number.
        /// </summary>
        bool SetVirtualInput(uint accessDoorNumber, uint functionNumber);

        bool ClearVirtualInput(uint accessDoorNumber, uint functionNumber);

        /// <summary>
        /// Blocking mode and office mode are each entered and left by separate calls for one door
        /// number.
        /// </summary>
        bool EnterAccessDoorToBlockingMode(uint accessDoorNumber);

        bool LeaveAccessDoorFromBlockingMode(uint accessDoorNumber);

        bool EnterAccessDoorToOfficeMode(uint accessDoorNumber);

        bool LeaveAccessDoorFromOfficeMode(uint accessDoorNumber);

        /// <summary>
        /// Each returned entry is an RVOSEventLogEntry, which reads a 16-byte record: a Unix
        /// timestamp, the door, event id and info, source bytes and a credential id.
        /// </summary>
        IList<RVOSEventLogEntry> GetEventLogEntries(uint firstIndex, uint lastIndex);

        #endregion GET/SET
    }
}
