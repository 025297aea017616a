// The device bus that the access-control server talks to its controllers over, as the virtual
// controller's Unity extension registers it. Nothing here calls members of these types yet, so
// they hold none.
namespace Dratara.Infrastructure.Communication.DeviceBus
{
    public interface IRacsDevicesBus { }

    public interface IRacsChangeOfValueInterface { }

    public interface IRacsHeartbeatInterface { }

    public interface IRacsControlInterface { }

    public interface IRacsCommandInterface { }

    public class RacsDevicesBus : IRacsDevicesBus { }
}

namespace Dratara.Infrastructure.Communication.DeviceBus.Objects
{
    public interface IDeviceObjectValueFactory { }

    public interface IRacsDeviceEventFactory { }

    public interface IDeviceObjectFactory { }

    public class RacsDeviceObjectEventFactory : IRacsDeviceEventFactory { }
}

namespace Dratara.Infrastructure.Communication.Epso
{
    public class EpsoDeviceObjectValueFactory : DeviceBus.Objects.IDeviceObjectValueFactory { }

    public class EpsoDeviceObjectFactory : DeviceBus.Objects.IDeviceObjectFactory { }
}
