/*
 * Turns an encrypted event log blob into a list of fixed-size entries: Decrypt passes the bytes to
 * the base class's DecryptData, then Deserialize walks PlainData in 16-byte steps.
 */
using System.Collections.Generic;
using System.IO;
using Dratara.Infrastructure.Device.RVOS.Objects;

namespace Dratara.Infrastructure.Device.RVOS.Communication.Objects.EventLog
{
    public class RVOSEventLog : RVOSObject
    {
        public IList<RVOSEventLogEntry> Entries;
        
        public RVOSEventLog() {}

        public void Decrypt(byte[] bytes)
        {
            DecryptData(bytes);
            // Deserialize reads PlainData, so it has to run after DecryptData(bytes).
            Deserialize();
        }

        private void Deserialize()
        {
            Entries = new List<RVOSEventLogEntry>();
            
            using (var rawMemoryStream = new MemoryStream(PlainData))
            {
                using (var rawReader = new BinaryReader(rawMemoryStream))
                {
                    while (rawReader.BaseStream.Position < rawReader.BaseStream.Length)
                    {
                        // ReadBytes returns fewer bytes when fewer remain, so a length that is not
                        // a multiple of 16 gives a short last record.
                        var rawEventLogEntry = rawReader.ReadBytes(16);
                        var eventLogEntry = new RVOSEventLogEntry(rawEventLogEntry);
                        
                        Entries.Add(eventLogEntry);
                    }
                }
            }
        }
    }
}
