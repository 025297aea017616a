/*
 * Immutable event arguments pairing an integer progress value with a command string. Both are set
 * once in the constructor and exposed through read-only properties.
 */
using System;

namespace Dratara.Infrastructure.Device.RVOS.Objects
{
    public class FileProcessingProgressChangedEventArgs : EventArgs
    {
        private readonly int _progress;
        private readonly string _command;

        public FileProcessingProgressChangedEventArgs(int progress, string command)
        {
            _progress = progress;
            _command = command;
        }

        public int Progress
        {
            get { return _progress; }
        }

        public string Command
        {
            get { return _command; }
        }
    }
}
