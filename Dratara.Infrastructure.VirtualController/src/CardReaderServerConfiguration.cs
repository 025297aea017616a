/*
 * Reads the card reader process address and port from application settings and exposes them with
 * an IsValid flag. Callers should check IsValid before using Address or Port, because Port stays 0
 * when the settings are rejected.
 */
using NLog;
using Dratara.Infrastructure.Configuration.Core;
using Dratara.Infrastructure.Utils.Extensions;

namespace Dratara.Infrastructure.VirtualController.Elevator.CallInterface
{
    public class CardReaderServerConfiguration
    {
        public CardReaderServerConfiguration(
            IConfigurationManager configurationManager,
            Logger logger)
        {
            IsValid = true;
            Address = configurationManager.GetApplicationSettingByKey("KoneIntegrationCardReadProcessAddress");
            string port = configurationManager.GetApplicationSettingByKey("KoneIntegrationCardReadProcessPort");

            // A missing or empty address or port logs an error and returns early, so no port
            // parsing is attempted.
            if (Address.IsNullOrEmpty() || port.IsNullOrEmpty())
            {
                IsValid = false;
                logger.Error("Cannot start Client, configuration missing or invalid");
                return;
            }

            // ushort.TryParse accepts only 0 to 65535: "1883" is stored, while "70000" or "-1"
            // sets IsValid false with no log entry.
            if (ushort.TryParse(port, out var clientPort))
            {
                Port = clientPort;
            }
            else
            {
                IsValid = false;
            }
        }

        public string Address { get; }

        public ushort Port { get; }

        public bool IsValid { get; }
    }
}
