/*
 * Immutable event arguments carrying one integer progress value, fixed at construction and exposed
 * read-only.
 */
using System;

namespace Dratara.Infrastructure.Device.RVOS.Objects
{
    public class FileTransferProgressChangedEventArgs : EventArgs
    {
        private readonly int _progress;

        public FileTransferProgressChangedEventArgs(int progress)
        {
            _progress = progress;
        }

        public int Progress => _progress;
    }
}
