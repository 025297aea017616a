/*
 * Contract for a process that raises an async access-data event and can be started and stopped.
 */
using System;
using System.Threading.Tasks;

namespace Dratara.Infrastructure.VirtualController.Elevator.CallInterface
{
    public interface IAccessNotificationProcess
    {
        event Func<AccessDataEventArgs, Task> AccessDataAsync;

        void StartAsync();

        Task StopAsync();
    }
}
