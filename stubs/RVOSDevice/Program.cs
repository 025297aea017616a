// Stand-in for an RVOS device (stubs/RVOSDevice): an FTP server on the given address whose paths
// are the device's commands, with the AES handshake, OSS files, JSON status answers, an event log
// and UDP notifications of it. Usage:
//   RVOSDevice --address 127.0.0.1 --port 2121 --user admin --password admin
//              --key 000102030405060708090a0b0c0d0e0f --notify-port 5005 [--bus name:id:firmware ...]
// Lines typed on its input: "present <card id> <door> in|out" shows a card at a door's reader.
using System;
using System.Threading.Tasks;

namespace RVOSDevice
{
    public static class Program
    {
        public static DeviceSettings Parse(string[] args)
        {
            var settings = new DeviceSettings();
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                var value = args[i + 1];
                switch (args[i])
                {
                    case "--address": settings.Address = value; break;
                    case "--port": settings.Port = int.Parse(value); break;
                    case "--user": settings.User = value; break;
                    case "--password": settings.Password = value; break;
                    case "--key": settings.Key = Convert.FromHexString(value); break;
                    case "--notify-port": settings.NotifyPort = int.Parse(value); break;
                    case "--bus": settings.BusModules.Add(value); break;
                    default: throw new ArgumentException("Unknown argument " + args[i]);
                }
            }
            if (settings.Key.Length != 16) throw new ArgumentException("The key is 32 hex digits.");
            return settings;
        }

        public static async Task<int> Main(string[] args)
        {
            DeviceSettings settings;
            try { settings = Parse(args); }
            catch (Exception exc) when (exc is ArgumentException || exc is FormatException)
            {
                Console.Error.WriteLine(exc.Message);
                return 2;
            }

            await using var host = await FtpHost.StartAsync(settings);
            host.Device.CommandHandled += command => Console.WriteLine(command);
            Console.WriteLine($"RVOS device on {settings.Address}:{settings.Port}, notifying UDP port {settings.NotifyPort}");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 4 && words[0] == "present" && uint.TryParse(words[1], out var card) && uint.TryParse(words[2], out var door))
                    Console.WriteLine(host.Device.PresentCredential(card, door, words[3] == "in") ? "access granted" : "access denied");
                else if (words.Length > 0)
                    Console.WriteLine("present <card id> <door> in|out");
            }
            await Task.Delay(System.Threading.Timeout.Infinite);
            return 0;
        }
    }
}
