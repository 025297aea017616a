/*
 * Chooses the response wrapper from the command alone. Bulk reads get a BinaryRVOSResponse:
 * configuration, credential, schedules, blacklist, parameters, event log entries, devices and the
 * binary API call. Preparation, status, set, authentication, search, version, switch, restart and
 * the other listed commands get a JsonRVOSResponse. Constructing either wrapper parses the frame
 * immediately through the base constructor.
 */
using Dratara.Infrastructure.Device.RVOS.Frame.Command;
using Dratara.Infrastructure.Device.RVOS.Frame.Command.Enumerations;
using Dratara.Infrastructure.Device.RVOS.Frame.Response.Frame;

namespace Dratara.Infrastructure.Device.RVOS.Frame.Response.Base
{
    public class RVOSResponseFactory
    {
        /// <summary>
        /// The frame's content is not examined here, so a binary command whose frame holds JSON
        /// still gets a BinaryRVOSResponse.
        /// </summary>
        public RVOSResponse Create(IRVOSCommandFrame commandFrame, RVOSResponseFrame responseFrame)
        {
            switch (commandFrame.Command)
            {
                case RVOSCommand.GET_CONFIGURATION:
                case RVOSCommand.GET_CREDENTIAL:
                case RVOSCommand.GET_SCHEDULES:
                case RVOSCommand.GET_BLACKLIST:
                case RVOSCommand.GET_PARAMETERS:
                case RVOSCommand.GET_EVENTLOG_ENTRIES:
                case RVOSCommand.COMMAND_GET_DEVICES:
                case RVOSCommand.COMMAND_API_BINARY:
                    // Both wrappers receive the same frame, which has already been parsed; the
                    // choice only changes how its DataBytes are read.
                    return new BinaryRVOSResponse(responseFrame);
                case RVOSCommand.DECOMPOSE_CONFIGURATION:
                case RVOSCommand.PREPARE_CONFIGURATION:
                case RVOSCommand.PREPARE_CREDENTIAL:
                case RVOSCommand.PREPARE_SCHEDULES:
                case RVOSCommand.PREPARE_BLACKLIST:
                case RVOSCommand.PREPARE_PARAMETERS:
                case RVOSCommand.GET_CONFIGURATION_PREPARATION_STATUS:
                case RVOSCommand.GET_CREDENTIAL_PREPARATION_STATUS:
                case RVOSCommand.GET_SCHEDULES_PREPARATION_STATUS:
                case RVOSCommand.GET_BLACKLIST_PREPARATION_STATUS:
                case RVOSCommand.GET_PARAMETERS_PREPARATION_STATUS:
                case RVOSCommand.GET_STATUS:
                case RVOSCommand.SET_CONFIGURATION:
                case RVOSCommand.SET_CREDENTIAL:
                case RVOSCommand.SET_BLACKLIST:
                case RVOSCommand.SET_SCHEDULES:
                case RVOSCommand.SET_PARAMETERS:
                case RVOSCommand.SET_TIME:
                case RVOSCommand.SET_CONFIGURATION_STATUS:
                case RVOSCommand.SET_CREDENTIAL_STATUS:
                case RVOSCommand.SET_BLACKLIST_STATUS:
                case RVOSCommand.SET_SCHEDULES_STATUS:
                case RVOSCommand.SET_PARAMETERS_STATUS:
                case RVOSCommand.COMMAND_AUTHENTICATE:
                case RVOSCommand.COMMAND_AUTHENTICATE_EXTERNAL:
                case RVOSCommand.COMMAND_AUTHENTICATE_INTERNAL:
                case RVOSCommand.COMMAND_DEVICES_SEARCH:
                case RVOSCommand.COMMAND_BREAK:
                case RVOSCommand.GET_USER_IDENTIFIER:
                case RVOSCommand.COMMAND_DEVICES_SEARCH_STATUS:
                case RVOSCommand.COMMAND_API_PLAIN:
                case RVOSCommand.COMMAND_EVENTLOG_DETAILS:
                case RVOSCommand.GET_VERSION:
                case RVOSCommand.COMMAND_SWITCH:
                case RVOSCommand.COMMAND_RESTART:
                    return new JsonRVOSResponse(responseFrame);
            }

            // Any command not listed above, including a newly added enum value, falls through to
            // null. Callers must check for null, and a new command needs its own case here.
            return null;
        }
    }
}
