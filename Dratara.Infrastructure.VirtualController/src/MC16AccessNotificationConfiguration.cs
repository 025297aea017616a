/*
 * Reads a notification port from the setting whose key the caller supplies. IsValid is false
 * whenever that value does not parse as a ushort, for example when it is empty or "70000", and
 * NotificationPort then stays 0.
 */
using Dratara.Infrastructure.Configuration.Core;

namespace Dratara.Infrastructure.VirtualController.Elevator.CallInterface
{
    public class MC16AccessNotificationConfiguration
    {
        public MC16AccessNotificationConfiguration(
            IConfigurationManager configurationManager,
            string notificationPortKey)
        {
            IsValid = true;

            if (ushort.TryParse(configurationManager.GetApplicationSettingByKey(notificationPortKey), out var notificationPort))
            {
                NotificationPort = notificationPort;
            }
            else
            {
                IsValid = false;
            }
        }

        public ushort NotificationPort { get; }

        public bool IsValid { get; }
    }
}
