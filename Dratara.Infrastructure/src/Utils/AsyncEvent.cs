/*
 * Holds handlers that return tasks and raises them one after another, awaiting each before the
 * next starts.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dratara.Infrastructure.Utils.Helpers.Async
{
    /// <summary>
    /// An event whose handlers return tasks; raising it awaits each handler in turn.
    /// </summary>
    public class AsyncEvent<T>
    {
        private readonly List<Func<T, Task>> _handlers = new List<Func<T, Task>>();

        public void AddHandler(Func<T, Task> handler)
        {
            if (handler == null) throw new ArgumentNullException(nameof(handler));
            lock (_handlers) _handlers.Add(handler);
        }

        public void RemoveHandler(Func<T, Task> handler)
        {
            lock (_handlers) _handlers.Remove(handler);
        }

        public async Task InvokeAsync(T args)
        {
            Func<T, Task>[] handlers;
            // Handlers are copied under the lock and run outside it, so adding or removing one
            // during a raise takes effect from the next raise.
            lock (_handlers) handlers = _handlers.ToArray();

            // If a handler throws, the rest don't run and the returned task fails.
            foreach (var handler in handlers)
                await handler(args);
        }
    }
}
