/*
 * Models a schedule as day entries laid out in four fixed slots and converts it to and from the
 * SCHEDULES sub-file held in File. GetBytes and GetEncryptedBytes serialize the entries into
 * File.Data first and then stamp Index onto File. Decrypt parses the decrypted plaintext as a file
 * and rebuilds Entries. ListExtensions numbers a sequence of schedules, pads each frame and
 * encrypts all of them behind one container header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Dratara.Infrastructure.Device.RVOS.Objects.Schedule
{
    public class RVOSSchedule : RVOSObject, IRVOSObject
    {
        private int _scheduleID = 0;

        public IList<RVOSScheduleEntry> Entries;

        private const int MAX_NUMBER_OF_SCHEDULES = 16;
        private UInt32 _index = 1;

        public RVOSFile File { get; set; }
        public UInt32 Index { get { return _index; } set { _index = value; } }
        public int ScheduleID { get { return _scheduleID; } set { _scheduleID = value; } }

        /// <summary>
        /// Returns true only when every entry passes its own check, so an empty list counts as
        /// valid. Entries must be assigned first, since the parameterless constructor leaves it
        /// null.
        /// </summary>
        public bool isValid()
        {
            foreach(RVOSScheduleEntry entry in Entries)
            {
                if (!entry.isValid())
                {
                    return false;
                }
            }
            return true;
        }

        public RVOSSchedule()
        {
            File = new RVOSFile
            {
                Type = RVOSFile.RVOSFileType.SCHEDULES
            };
        }

        public RVOSSchedule(byte[] bytes)
        {
            // ParseHeader has already set Type from the frame, but the initializer then overrides
            // it with SCHEDULES.
            File = new RVOSFile(bytes)
            {
                Type = RVOSFile.RVOSFileType.SCHEDULES
            };
            Entries = new List<RVOSScheduleEntry>();
            Deserialize();
        }

        public RVOSSchedule(RVOSFile file)
        {
            File = file;
            Entries = new List<RVOSScheduleEntry>();
            Deserialize();
        }

        public void Serialize()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    foreach (RVOSScheduleEntry entry in Entries)
                    {
                        bw.Write(entry.GetBytes);
                    }
                    // Unused slots are filled with 0xFF blocks, so up to four entries always
                    // produce four slots of 17 bytes, 68 bytes in all. With more than four entries
                    // no fill is added.
                    for (int i = 0;i < RVOSScheduleEntry.MaximumNumberOfDayPeriods - Entries.Count;i++)
                    {
                        bw.Write(RVOSScheduleEntry.GetScheduleEntryEmptyBytes);
                    }
                }

                File.Data = ms.ToArray();
            }
        }

        public void Deserialize()
        {
            using (MemoryStream ms = new MemoryStream(File.Data))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    // Reads chunks of DayScheduleSize bytes until the stream ends. A 0xFF fill
                    // block has bit 7 set in its weekday byte, so its constructor throws
                    // RVOSScheduleException and that slot is skipped.
                    while (br.BaseStream.Length > br.BaseStream.Position)
                    {
                        byte[] bytes = br.ReadBytes(RVOSScheduleEntry.DayScheduleSize);
                        try
                        {
                            RVOSScheduleEntry entry = new RVOSScheduleEntry(bytes);
                            Entries.Add(entry);
                        }
                        catch (RVOSScheduleException)
                        {
                            // No more schedules, no more exceptions 
                        }
                    }
                }
            }
        }

        public static int MaximumNumberOfSchedules
        {
            get { return MAX_NUMBER_OF_SCHEDULES;  }
        }
        public void Decrypt(byte[] bytes)
        {
            DecryptData(bytes);
            File = new RVOSFile(PlainData);
            Entries = new List<RVOSScheduleEntry>();
            Deserialize();
        }

        public byte[] GetBytes
        {
            get
            {
                Serialize();
                File.Index = _index;
                return File.GetFile(); 
            }
        }

        public byte[] GetEncryptedBytes
        {
            get
            {
                Serialize();
                File.Index = _index;
                // The whole frame, header included, becomes the plaintext. Key and IV must be set,
                // and the returned ciphertext carries no container header.
                PlainData = File.GetFile();
                return EncryptData();
            }
        }
    }

    public static class ListExtensions
    {

        public static byte[] GetBytes(this IEnumerable<RVOSSchedule> schedules, byte[] key, byte[] iv)
        {
            UInt32 index = 0;
            RVOSObject rVOSObject = new RVOSObject();
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    foreach (RVOSSchedule sched in schedules)
                    {
                        // Schedules are numbered from 1 in enumeration order, and GetHeader throws
                        // RVOSFileException once that number passes 15.
                        index++;
                        sched.Index = index;
                        byte[] buffer = sched.GetBytes;
                        // Each frame is zero-padded to a 16-byte boundary. For example, an 8-byte
                        // header plus 68 data bytes is 76 bytes, which is padded with 4 zeros to
                        // 80.
                        int padlength = 16 - (buffer.Length % 16);
                        bw.Write(buffer);
                        bw.Write(new byte[padlength == 16 ? 0 : padlength]);
                    }
                }
                
                rVOSObject.PlainData = ms.ToArray();
            }

            rVOSObject.IV = iv;
            rVOSObject.Key = key;

            return rVOSObject.EncryptAndAddFileHeader(index);
        }
    }
}
