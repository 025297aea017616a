/*
 * Exposes a controller's devices bus through a read-only property.
 */
using Dratara.Infrastructure.Communication.DeviceBus;

namespace Dratara.Infrastructure.VirtualController.Elevator.CallInterface
{
    public interface ICallInterfaceElevatorVirtualController
    {
        IRacsDevicesBus Bus { get; }
    }
}
