/*
 * MQTT server for the card reader interface that takes its address, port and TLS choice from the
 * caller and passes them unchanged to DrataraMqttServer.
 */
using Dratara.Infrastructure.Communication.Mqtt.Server;
using MQTTnet.Server;
using System.Threading.Tasks;

namespace Dratara.Infrastructure.VirtualController.Elevator.CallInterface
{
    public class CardReaderInterfaceServer : DrataraMqttServer
    {
        public CardReaderInterfaceServer(string address, ushort port, bool useTls = false)
            : base(address, port, useTls)
        {
        }

        /// <summary>
        /// Only delegates to the base check, so a client connection is accepted or refused exactly
        /// as DrataraMqttServer decides.
        /// </summary>
        protected override Task ValidateConnection(ValidatingConnectionEventArgs args)
        {
            return base.ValidateConnection(args);
        }
    }
}
