/*
 * Unity container extension that maps the RACS device bus interfaces to their Epso and Racs4Mqtt
 * implementations. Adding it to a container lets IRacsDevicesBus and the other listed interfaces
 * be resolved. No lifetime manager is given, so Unity's default applies and each resolve builds a
 * new instance.
 */
using Dratara.Infrastructure.Communication.DeviceBus;
using Dratara.Infrastructure.Communication.DeviceBus.Objects;
using Dratara.Infrastructure.Communication.Epso;
using Dratara.Infrastructure.VirtualController.Racs4Mqtt.Cov;
using Dratara.Infrastructure.VirtualController.Racs4Mqtt.Command;
using Dratara.Infrastructure.VirtualController.Racs4Mqtt.Control;
using Dratara.Infrastructure.VirtualController.Racs4Mqtt.Heartbeat;
using Unity;
using Unity.Extension;

namespace Dratara.Infrastructure.VirtualController.Elevator.CallInterface
{
    public class MqttRacsDeviceBusExtension : UnityContainerExtension
    {
        protected override void Initialize()
        {
            // The value, event and object factories are mapped first; the order of registration
            // does not affect resolution, because Unity resolves dependencies only when a type is
            // requested.
            Container.RegisterType<IDeviceObjectValueFactory, EpsoDeviceObjectValueFactory>();
            Container.RegisterType<IRacsDeviceEventFactory, RacsDeviceObjectEventFactory>();
            Container.RegisterType<IDeviceObjectFactory, EpsoDeviceObjectFactory>();
            Container.RegisterType<IRacsChangeOfValueInterface, Racs4MqttChangeOfValueInterface>();
            Container.RegisterType<IRacsHeartbeatInterface, Racs4MqttHeartbeatInterface>();
            Container.RegisterType<IRacsControlInterface, Racs4MqttControlInterface>();
            Container.RegisterType<IRacsCommandInterface, Racs4MqttCommandInterface>();
            // Resolving IRacsDevicesBus yields a RacsDevicesBus built through this container.
            Container.RegisterType<IRacsDevicesBus, RacsDevicesBus>();
        }
    }
}
