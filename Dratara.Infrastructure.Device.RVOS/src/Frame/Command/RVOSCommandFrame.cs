/*
 * Builds request descriptors for an RVOS device by mapping a command, plus an optional number,
 * string or payload, to a device path and a retrieve or store direction. Each constructor stores
 * the authentication object first and picks the path in a switch. Only then does it pass the
 * finished path through AppendMacToCommand, so any MAC is computed over the complete path. The
 * private fields are set only in the constructors, so a frame's Command, CommandDirection, Path,
 * Payload and ShowProgress never change afterwards.
 */
using Dratara.Infrastructure.Device.RVOS.Frame.Command.Enumerations;

namespace Dratara.Infrastructure.Device.RVOS.Frame.Command
{
    /// <summary>
    /// The constructors are told apart by their extra arguments: none, a uint, a uint with a
    /// payload, a payload alone, or a string. A command gets a path only in the constructor whose
    /// switch lists it.
    /// </summary>
    internal class RVOSCommandFrame:IRVOSCommandFrame
    {
        private RVOSCommand _command;
        private RVOSCommandDirection _commandDirection;
        /// <summary>
        /// Holds the final path, which already carries the MAC prefix when authentication was
        /// active at construction time. It stays null if the switch did not match the command.
        /// </summary>
        private string _path;
        /// <summary>
        /// Set only by the payload-taking constructors. It stays null for retrieve commands.
        /// </summary>
        private byte[] _payload;
        private RVOSAuthentication _auth;
        /// <summary>
        /// Defaults to false. Only GET_CONFIGURATION and DECOMPOSE_CONFIGURATION in the
        /// parameterless constructor set it.
        /// </summary>
        private bool _showProgress;

        /// <summary>
        /// Prefixes the path with the first 16 characters of the MAC that the authentication object
        /// computes over the unprefixed path. When not authenticated, the path is returned
        /// unchanged.
        /// </summary>
        private string AppendMacToCommand(string path)
        {
            // Authentication state is read at construction, so a frame built before authenticating
            // keeps its unsigned path even if authentication succeeds later.
            if (_auth.IsAutheticated)
            {
                string mac = _auth.GetMacOfString(path);
                // Substring(0, 16) throws ArgumentOutOfRangeException if the MAC string is shorter
                // than 16 characters. Example: a path of "/cmd/status" with MAC text M becomes
                // M[0..16] + "/cmd/status".
                return mac.Substring(0, 16) + path;
            }
            else
                return path;
        }

        /// <summary>
        /// GET path commands (path can be build only)
        /// </summary>
        /// <param name="command">Command</param>
        public RVOSCommandFrame(RVOSAuthentication auth, RVOSCommand command)
        {
            _auth = auth;
            _command = command;
            _commandDirection = RVOSCommandDirection.RETRIEVE;
            // Each case assigns a fixed literal path. Read commands come in groups: PREPARE_* asks
            // the device to prepare data, *_PREPARATION_STATUS polls it, and GET_* fetches the
            // "/data" path. A command not listed here leaves _path null.
            switch (command) {
                case RVOSCommand.GET_STATUS:
                    _path = "/cmd/status";
                    break;
                case RVOSCommand.GET_CONFIGURATION:
                    _path = "/read/config/data";
                    // Marks this frame for progress display through ShowProgress. Every other case
                    // leaves the flag false.
                    _showProgress = true;
                    break;
                case RVOSCommand.GET_SCHEDULES:
                    _path = "/read/schedules/data";
                    break;
                case RVOSCommand.GET_BLACKLIST:
                    _path = "/read/blacklist/data";
                    break;
                case RVOSCommand.GET_PARAMETERS:
                    _path = "/read/params/data";
                    break;
                case RVOSCommand.DECOMPOSE_CONFIGURATION:
                    _path = "/write/config";
                    // Despite the "/write" path, this command is built as a RETRIEVE frame,
                    // because the direction is fixed above for every case.
                    _showProgress = true;
                    break;
                case RVOSCommand.COMMAND_AUTHENTICATE:
                    _path = "/cmd/auth";
                    break;
                case RVOSCommand.PREPARE_CONFIGURATION:
                    _path = "/read/config";
                    break;
                case RVOSCommand.PREPARE_SCHEDULES:
                    _path = "/read/schedules";
                    break;
                case RVOSCommand.PREPARE_BLACKLIST:
                    _path = "/read/blacklist";
                    break;
                case RVOSCommand.PREPARE_PARAMETERS:
                    _path = "/read/params";
                    break;
                case RVOSCommand.GET_CONFIGURATION_PREPARATION_STATUS:
                    _path = "/read/config/status";
                    break;
                case RVOSCommand.GET_SCHEDULES_PREPARATION_STATUS:
                    _path = "/read/schedules/status";
                    break;
                case RVOSCommand.GET_BLACKLIST_PREPARATION_STATUS:
                    _path = "/read/blacklist/status";
                    break;
                case RVOSCommand.GET_PARAMETERS_PREPARATION_STATUS:
                    _path = "/read/params/status";
                    break;
                case RVOSCommand.SET_CREDENTIAL_STATUS:
                    _path = "/write/user/status";
                    break;
                case RVOSCommand.SET_PARAMETERS_STATUS:
                    _path = "/write/params/status";
                    break;
                case RVOSCommand.SET_SCHEDULES_STATUS:
                    _path = "/write/schedules/status";
                    break;
                case RVOSCommand.SET_CONFIGURATION_STATUS:
                    _path = "/write/config/status";
                    break;
                case RVOSCommand.SET_BLACKLIST_STATUS:
                    _path = "/write/blacklist/status";
                    break;
                case RVOSCommand.COMMAND_DEVICES_SEARCH:
                    _path = "/cmd/devices/search";
                    break;
                case RVOSCommand.COMMAND_DEVICES_SEARCH_STATUS:
                    _path = "/cmd/devices/search/status";
                    break;
                case RVOSCommand.COMMAND_BREAK:
                    _path = "/cmd/break";
                    break;
                case RVOSCommand.COMMAND_SWITCH:
                    _path = "/cmd/switch";
                    break;
                case RVOSCommand.COMMAND_RESTART:
                    _path = "/cmd/restart";
                    break;
                case RVOSCommand.COMMAND_GET_DEVICES:
                    _path = "/cmd/devices";
                    break;
                case RVOSCommand.COMMAND_EVENTLOG_DETAILS:
                    _path = "/cmd/eventlog";
                    break;
                case RVOSCommand.GET_VERSION:
                    _path = "/read/version";
                    break;
            }
            // Runs after the switch so the MAC covers the exact path text that will be sent.
            _path = AppendMacToCommand(_path);
        }

        /// <summary>
        /// GET path with 32bit paramter commands (path can be build only)
        /// </summary>
        /// <param name="command">Command</param>
        /// <param name="parameter">32bit parameter</param>
        public RVOSCommandFrame(RVOSAuthentication auth, RVOSCommand command, uint parameter)
        {
            _auth = auth;
            _command = command;
            _commandDirection = RVOSCommandDirection.RETRIEVE;
            // The uint is formatted into the path, in decimal unless a case says otherwise.
            // Example: PREPARE_CREDENTIAL with 42 gives "/read/user/42".
            switch (_command) {
                case RVOSCommand.PREPARE_CREDENTIAL:
                    _path = string.Format("/read/user/{0}", parameter);
                    break;
                case RVOSCommand.GET_CREDENTIAL:
                    _path = string.Format("/read/user/data/{0}", parameter);
                    break;
                case RVOSCommand.GET_EVENTLOG_ENTRIES:
                    _path = string.Format("/read/eventlog/{0}", parameter);
                    break;
                case RVOSCommand.GET_CREDENTIAL_PREPARATION_STATUS:
                    _path = string.Format("/read/user/status/{0}", parameter);
                    break;
                case RVOSCommand.GET_USER_IDENTIFIER:
                    // The {0:x} specifier writes the parameter in lowercase hexadecimal without
                    // padding. Example: 255 gives "/cmd/getuid/ff", not "/cmd/getuid/255".
                    _path = string.Format("/cmd/getuid/{0:x}", parameter);
                    break;
            }
            _path = AppendMacToCommand(_path);
        }

        /// <summary>
        /// SET with 32bit parameter commands (storing payload)
        /// </summary>
        /// <param name="command"></param>
        /// <param name="parameter">32bit parameter</param>
        /// <param name="payload">Payload to be stored</param>
        public RVOSCommandFrame(RVOSAuthentication auth, RVOSCommand command, uint parameter, byte[] payload)
        {
            _auth = auth;
            _command = command;
            // Only SET_CREDENTIAL is handled. For any other command the direction stays at the
            // enum's default value, the payload is dropped and _path stays null.
            switch (_command) {
                case RVOSCommand.SET_CREDENTIAL:
                    _path = string.Format("/write/user/{0}", parameter);
                    // The direction and payload are assigned inside the case, unlike the
                    // payload-only constructor, which assigns them for every command.
                    _commandDirection = RVOSCommandDirection.STORE;
                    _payload = payload;
                    break;
            }
            _path = AppendMacToCommand(_path);
        }

        /// <summary>
        /// SET commands (storing payload)
        /// </summary>
        /// <param name="command"></param>
        /// <param name="payload">Payload to be stored</param>
        public RVOSCommandFrame(RVOSAuthentication auth, RVOSCommand command, byte[] payload)
        {
            _auth = auth;
            _command = command;
            // The payload and the STORE direction are assigned before the switch. So even a
            // command not listed here keeps its payload and STORE direction, but gets no path.
            _payload = payload;
            _commandDirection = RVOSCommandDirection.STORE;
            switch (_command) {
                // Unlike the uint-and-payload constructor's "/write/user/{n}", this path carries
                // no index.
                case RVOSCommand.SET_CREDENTIAL:
                    _path = "/write/user";
                    break;
                case RVOSCommand.SET_BLACKLIST:
                    _path = "/write/blacklist";
                    break;
                case RVOSCommand.SET_SCHEDULES:
                    _path = "/write/schedules";
                    break;
                case RVOSCommand.SET_PARAMETERS:
                    _path = "/write/params";
                    break;
                case RVOSCommand.SET_CONFIGURATION:
                    _path = "/write/config/data";
                    break;
                case RVOSCommand.SEND_FIRMWARE:
                    _path = "/write/firmware";
                    break;
            }
            _path = AppendMacToCommand(_path);
        }

        /// <summary>
        /// GET with string parameter
        /// </summary>
        /// <param name="command"></param>
        /// <param name="parameter"></param>
        public RVOSCommandFrame(RVOSAuthentication auth, RVOSCommand command, string parameter)
        {
            _auth = auth;
            _command = command;
            _commandDirection = RVOSCommandDirection.RETRIEVE;
            switch (_command) {
                case RVOSCommand.COMMAND_AUTHENTICATE_EXTERNAL:
                    // The string parameter is concatenated as is, with no escaping. Any slashes or
                    // reserved characters in it become part of the path, and of the text the MAC
                    // covers.
                    _path = "/cmd/auth/ext/" + parameter;
                    break;
                case RVOSCommand.COMMAND_AUTHENTICATE_INTERNAL:
                    _path = "/cmd/auth/int/" + parameter;
                    break;
                // Although SET_TIME writes to the device, it is issued as a RETRIEVE frame with
                // the value in the path, not as a payload.
                case RVOSCommand.SET_TIME:
                    _path = "/write/time/" + parameter;
                    break;
                case RVOSCommand.COMMAND_API_PLAIN:
                // Both API variants share one path. Only the Command value kept in the frame tells
                // them apart.
                case RVOSCommand.COMMAND_API_BINARY:
                    _path = "/cmd/api/" + parameter;
                    break;
            }
            _path = AppendMacToCommand(_path);
        }

        /// <summary>
        /// Type of command
        /// </summary>
        public RVOSCommand Command
        {
            get { return _command; }
        }

        /// <summary>
        /// Command execution direction (Retrieve or Store)
        /// </summary>
        public RVOSCommandDirection CommandDirection
        {
            get { return _commandDirection; }
        }

        /// <summary>
        /// Path in device from which to read or store the data
        /// </summary>
        public string Path
        {
            get { return _path; }
        }

        /// <summary>
        /// Payload to be stored (for SET/STORE commands)
        /// </summary>
        public byte[] Payload
        {
            get { return _payload; }
        }

        /// <summary>
        /// True only for the two configuration transfers chosen in the parameterless constructor.
        /// Every other frame reports false.
        /// </summary>
        public bool ShowProgress
        {
            get { return _showProgress;  }
        }
    }
}
