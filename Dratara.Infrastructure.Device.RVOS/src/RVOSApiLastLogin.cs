/*
 * Holds one user's last-login record: the door number, whether access was granted and the terminal
 * direction. It is built either from a JSON document with "access_door", "access_granted" and
 * "terminal" properties, or from a single packed byte. Each constructor sets every field once, and
 * the properties only read them. Terminal strings or codes that are not recognised fall back to
 * UNDEFINED.
 */
using System.Text.Json;

namespace Dratara.Infrastructure.Device.RVOS {
    public class RVOSApiLastLogin
    {
        private uint accessDoorNumber;
        private bool isAccessGranted;
        private RVOSApiLastLoginTerminal terminal;
        private uint uid;


        public uint AccessDoorNumber { get { return accessDoorNumber; } }
        public bool IsAccessGranted { get { return isAccessGranted; } }
        public RVOSApiLastLoginTerminal Terminal { get { return terminal; } }
        public uint Uid { get { return uid; } }

        public RVOSApiLastLogin(uint userId, JsonDocument document)
        {
            this.uid = userId;
            JsonElement root = document.RootElement;

            // GetProperty throws if a property is missing, and GetUInt32 or GetBoolean throw if
            // the value has the wrong JSON type or is out of range.
            this.accessDoorNumber = root.GetProperty("access_door").GetUInt32();
            this.isAccessGranted = root.GetProperty("access_granted").GetBoolean();
            // A JSON null gives a null string, which matches no case and so maps to UNDEFINED.
            var t = root.GetProperty("terminal").GetString();
            this.terminal = GetTerminalEnumFromString(t);
        }

        public RVOSApiLastLogin(uint userId, byte lastLoginByte)
        {
            this.uid = userId;

            // Bits 0-2 hold the door (0-7), bits 3-4 the terminal code and bit 5 the granted flag;
            // bits 6-7 are ignored. For example, 0x2B (0b00101011) gives door 3, terminal code 1
            // (IN) and granted true.
            this.accessDoorNumber = (uint)(lastLoginByte & 0x7);
            this.terminal = GetTerminalEnumFromNumber((uint)(lastLoginByte >> 3 & 0x3));
            this.isAccessGranted = (lastLoginByte >> 5 & 0x1) == 1;
        }

        private RVOSApiLastLoginTerminal GetTerminalEnumFromString(string terminalStr)
        {
            if (terminalStr == "undefined")
            {
                return RVOSApiLastLoginTerminal.UNDEFINED;
            } else if (terminalStr == "in")
            {
                return RVOSApiLastLoginTerminal.IN;
            } else if (terminalStr == "out")
            {
                return RVOSApiLastLoginTerminal.OUT;
            }

            return RVOSApiLastLoginTerminal.UNDEFINED;
        }
        /// <summary>
        /// Only 2 bits feed this method, so code 3 is the one remaining value and it maps to
        /// UNDEFINED.
        /// </summary>
        private RVOSApiLastLoginTerminal GetTerminalEnumFromNumber(uint terminalNum)
        {
            if (terminalNum == 0)
            {
                return RVOSApiLastLoginTerminal.UNDEFINED;
            }
            else if (terminalNum == 1)
            {
                return RVOSApiLastLoginTerminal.IN;
            }
            else if (terminalNum == 2)
            {
                return RVOSApiLastLoginTerminal.OUT;
            }

            return RVOSApiLastLoginTerminal.UNDEFINED;
        }
    }
}
