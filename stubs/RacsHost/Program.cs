// Stand-in for the access-control server's part that loads the elevator call-interface virtual
// controller: a Unity container with its device bus extension, an in-memory data context filled
// from a data file, the authorized floors of one credential, the card reader's MQTT server and
// the MC16 access notification process, as settings.config sets them. Usage:
//   RacsHost <data file> <credential id> [logging place id] [virtual controller id]
using System;
using System.Threading;
using System.Threading.Tasks;
using Dratara.Domain.Common;
using Dratara.Infrastructure.Communication.DeviceBus;
using Dratara.Infrastructure.Communication.MC16.Notification;
using Dratara.Infrastructure.Configuration.Core;
using Dratara.Infrastructure.VirtualController.Core;
using Dratara.Infrastructure.VirtualController.Elevator.CallInterface;
using NLog;
using Unity;

namespace RacsHost
{
    public static class Program
    {
        public const string NotificationPortKey = "MC16NotificationPort";

        public static async Task<int> Main(string[] args)
        {
            LogManager.Setup().LoadConfiguration(c => c.ForLogger().FilterMinLevel(LogLevel.Info).WriteToConsole("${level:uppercase=true} ${logger}: ${message}"));
            var logger = LogManager.GetLogger("RacsHost");
            if (args.Length < 2 || !int.TryParse(args[1], out var credentialId))
            {
                Console.Error.WriteLine("RacsHost <data file> <credential id> [logging place id] [virtual controller id]");
                return 2;
            }
            var loggingPlaceId = args.Length > 2 ? int.Parse(args[2]) : 0;
            var virtualControllerId = args.Length > 3 ? int.Parse(args[3]) : 1;

            var container = new UnityContainer().AddExtension(new MqttRacsDeviceBusExtension());
            Console.WriteLine($"Device bus: {container.Resolve<IRacsDevicesBus>().GetType().FullName}");

            var context = InMemoryRacsDataContext.Load(args[0]);
            VirtualControllerDataCache.Instance.Load(context);
            var floors = new AuthorizedElevatorFloorsWithParameterCalculator(context)
                .GetAuthorizedObjects(FunctionCode.ElevatorCall, credentialId, virtualControllerId, loggingPlaceId);
            Console.WriteLine($"Credential {credentialId} at logging place {loggingPlaceId} may call {floors.Count} floor(s):");
            foreach (var floor in floors)
                Console.WriteLine($"  floor {floor.ObjectId} with parameter {floor.ParameterValue}");

            var configuration = new SettingsConfigurationManager();
            var cardReader = new CardReaderServerConfiguration(configuration, logger);
            CardReaderInterfaceServer server = null;
            if (cardReader.IsValid)
            {
                server = new CardReaderInterfaceServer(cardReader.Address, cardReader.Port);
                await server.StartServerAsync();
                Console.WriteLine($"Card reader interface server on {cardReader.Address}:{cardReader.Port}");
            }

            var notifications = new MC16NotificationChannelAccessNotificationProcess(new NotificationChannelClient(), NotificationPortKey, configuration, logger);
            notifications.AccessDataAsync += e =>
            {
                Console.WriteLine("Access: " + e);
                return Task.CompletedTask;
            };
            notifications.StartAsync();
            Console.WriteLine($"MC16 notifications on UDP port {configuration.GetApplicationSettingByKey(NotificationPortKey)}; Ctrl+C stops.");

            var stop = new TaskCompletionSource<bool>();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.TrySetResult(true); };
            await stop.Task;

            await notifications.StopAsync();
            server?.Dispose();
            return 0;
        }
    }
}
