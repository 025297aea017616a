/*
 * Names the kinds of command that a command frame reports through its Command property; none of
 * the 44 members has an explicit value.
 */
namespace Dratara.Infrastructure.Device.RVOS.Frame.Command.Enumerations
{
    /// <summary>
    /// Zoznam typov príkazov
    /// </summary>
    public enum RVOSCommand
    {
        /// <summary>
        /// Values are implicit and follow declaration order from 0, so GET_STATUS is 11 and
        /// COMMAND_RESTART is 43; inserting or reordering members changes the numbers of every
        /// later one.
        /// </summary>
        DECOMPOSE_CONFIGURATION,
        PREPARE_CONFIGURATION,
        PREPARE_CREDENTIAL,
        PREPARE_SCHEDULES,
        PREPARE_BLACKLIST,
        PREPARE_PARAMETERS,
        GET_CONFIGURATION_PREPARATION_STATUS,
        GET_CREDENTIAL_PREPARATION_STATUS,
        GET_SCHEDULES_PREPARATION_STATUS,
        GET_BLACKLIST_PREPARATION_STATUS,
        GET_PARAMETERS_PREPARATION_STATUS,
        GET_STATUS,
        GET_CONFIGURATION,
        GET_CREDENTIAL,
        GET_SCHEDULES,
        GET_BLACKLIST,
        GET_PARAMETERS,
        GET_EVENTLOG_ENTRIES,
        SET_CONFIGURATION,
        SET_CREDENTIAL,
        SET_BLACKLIST,
        SET_SCHEDULES,
        SET_PARAMETERS,
        SET_TIME,
        SET_CONFIGURATION_STATUS,
        SET_CREDENTIAL_STATUS,
        SET_BLACKLIST_STATUS,
        SET_SCHEDULES_STATUS,
        SET_PARAMETERS_STATUS,
        COMMAND_AUTHENTICATE,
        COMMAND_AUTHENTICATE_EXTERNAL,
        COMMAND_AUTHENTICATE_INTERNAL,
        COMMAND_DEVICES_SEARCH,
        COMMAND_BREAK,
        COMMAND_GET_DEVICES,
        SEND_FIRMWARE,
        GET_USER_IDENTIFIER,
        COMMAND_DEVICES_SEARCH_STATUS,
        COMMAND_API_PLAIN,
        COMMAND_API_BINARY,
        COMMAND_EVENTLOG_DETAILS,
        GET_VERSION,
        COMMAND_SWITCH,
        COMMAND_RESTART
    }
}
