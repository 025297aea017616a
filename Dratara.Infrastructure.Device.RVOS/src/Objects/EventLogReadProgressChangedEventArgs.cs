/*
 * Immutable event arguments holding one integer progress value, set in the constructor and
 * read-only afterwards.
 */
using System;

namespace Dratara.Infrastructure.Device.RVOS.Objects
{
    public class EventLogReadProgressChangedEventArgs : EventArgs
    {
        private readonly int _progress;

        public EventLogReadProgressChangedEventArgs(int progress)
        {
            _progress = progress;
        }

        public int Progress => _progress;
    }
}
