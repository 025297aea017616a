/*
 * Builds NLog logger names from a LogSource category and an optional process name, so each
 * communication component logs under its own dotted name.
 */
using NLog;

namespace Dratara.Infrastructure.Communication.Mqtt.Server
{
    public enum LogSource
    {
        MQTT_CLIENT, MQTT_SERVER, RACS, RKD
    }


    public class CommunicationLogManager
    {
        public static Logger GetLogger(LogSource source, string processName = "")
        {
            // For example, RKD with "Door" gives "RKD TERMINAL.Door", and the default empty
            // process name leaves a trailing dot.
            return LogManager.GetLogger(GetSourceName(source) + "." + processName);
        }


        private static string GetSourceName(LogSource source)
        {
            switch (source)
            {
                case LogSource.MQTT_CLIENT: return "MQTT CLIENT";
                case LogSource.MQTT_SERVER: return "MQTT SERVER";
                case LogSource.RACS: return "RKD VIRTUAL CONTROLLER";
                case LogSource.RKD: return "RKD TERMINAL";
                default: return "GENERAL";
            }
        }
    }
}
