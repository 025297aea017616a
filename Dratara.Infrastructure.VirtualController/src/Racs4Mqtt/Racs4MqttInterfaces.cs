// The Racs4Mqtt interfaces of the device bus, as MqttRacsDeviceBusExtension registers them.
// Nothing calls their members yet, so they hold none.
using Dratara.Infrastructure.Communication.DeviceBus;

namespace Dratara.Infrastructure.VirtualController.Racs4Mqtt.Cov
{
    public class Racs4MqttChangeOfValueInterface : IRacsChangeOfValueInterface { }
}

namespace Dratara.Infrastructure.VirtualController.Racs4Mqtt.Heartbeat
{
    public class Racs4MqttHeartbeatInterface : IRacsHeartbeatInterface { }
}

namespace Dratara.Infrastructure.VirtualController.Racs4Mqtt.Control
{
    public class Racs4MqttControlInterface : IRacsControlInterface { }
}

namespace Dratara.Infrastructure.VirtualController.Racs4Mqtt.Command
{
    public class Racs4MqttCommandInterface : IRacsCommandInterface { }
}
