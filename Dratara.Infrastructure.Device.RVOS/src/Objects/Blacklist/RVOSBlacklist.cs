/*
 * Keeps a list of blacklist entries, each an id with an expiry time, and converts it to and from
 * the data of an RVOSFile. Serialize concatenates every entry's bytes into File.Data, and
 * Deserialize cuts File.Data back into 10-byte entries. The byte getters serialize first, so they
 * reflect the current Entries. Decrypt runs DecryptData, wraps the resulting PlainData in a new
 * file and parses it.
 */
using System;
using System.IO;
using Dratara.Infrastructure.Device.RVOS.Utils;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace Dratara.Infrastructure.Device.RVOS.Objects.Blacklist
{
    public class RVOSBlacklist : RVOSObject, IRVOSObject
    {
        public IList<RVOSBlacklistEntry> Entries { get; set; }

        public RVOSFile File { get; set; }

        public RVOSBlacklist()
        {
            File = new RVOSFile()
            {
                Type = RVOSFile.RVOSFileType.BLACKLIST
            };
        }

        public RVOSBlacklist(byte[] bytes)
        {
            File = new RVOSFile(bytes)
            {
                Type = RVOSFile.RVOSFileType.BLACKLIST
            };
            // Entries must exist before Deserialize, which only appends to it.
            Entries = new List<RVOSBlacklistEntry>();
            Deserialize();
        }

        public RVOSBlacklist(RVOSFile file)
        {
            File = file;
            Entries = new List<RVOSBlacklistEntry>();
            Deserialize();
        }

        public void Serialize()
        {

            using (var ms = new MemoryStream())
            using (var bw = new BinaryWriter(ms))
            {
                foreach (var el in Entries)
                {
                    bw.Write(el.GetBytes);
                }
                File.Data = ms.ToArray();
            }
        }

        public void Deserialize()
        {
            using (var ms = new MemoryStream(File.Data))
            using (var bw = new BinaryReader(ms))
            {
                while (bw.BaseStream.Length > bw.BaseStream.Position)
                {
                    // ReadBytes returns a final chunk shorter than 10 bytes as it is. If that
                    // chunk is not all zero, the entry constructor reads past its end and throws.
                    var bytes = bw.ReadBytes(10);
                    // All-zero chunks are skipped, so zero padding after the last entry adds
                    // nothing. An entry whose id and date bytes are all zero is skipped the same
                    // way.
                    if (bytes.All(b => b == 0))
                    {
                        continue;
                    }
                    var entry = new RVOSBlacklistEntry(bytes);
                    Entries.Add(entry);
                }
            }
        }

        public void Decrypt(byte[] bytes)
        {
            DecryptData(bytes);
            File = new RVOSFile(PlainData);
            // Entries is reset so that entries parsed before Decrypt are not kept alongside the
            // new ones.
            Entries = new List<RVOSBlacklistEntry>();
            Deserialize();
        }

        public byte[] GetBytes
        {
            get
            {
                Serialize();
                return File.GetFile();
            }
        }

        public byte[] GetEncryptedBytes
        {
            get
            {
                Serialize();
                PlainData = File.GetFile();
                return EncryptData();
            }
        }

        public byte[] GetEncryptedBytesWithHeader
        {
            get
            {
                Serialize();
                PlainData = File.GetFile();
                // The array returned by EncryptData is not used here, and the header step is
                // called after it.
                EncryptData();
                return GetEncryptedSingleFileWithHeader();
            }
        }
    }

    public class RVOSBlacklistEntry
    {
        /// <summary>
        /// Only Serialize fills this, so it is read through GetBytes, which serializes first.
        /// </summary>
        private byte[] _bytes;

        public RVOSBlacklistEntry()
        {

        }
        public RVOSBlacklistEntry(byte[] bytes)
        {
            Deserialize(bytes);
        }

        public uint Id { get; set; }
        public DateTime ExpiryTime { get; set; }

        public void Serialize()
        {
            using (var ms = new MemoryStream())
            using (var bw = new BinaryWriter(ms))
            {
                bw.Write(Id);
                // The year is split into hundreds and remainder. For example, 2025 gives 20 and
                // 25, and Deserialize rebuilds 20 * 100 + 25.
                bw.Write(RVOSUtils.DecimalToBCD((byte)(ExpiryTime.Year / 100)));
                bw.Write(RVOSUtils.DecimalToBCD((byte)(ExpiryTime.Year % 100)));
                bw.Write(RVOSUtils.DecimalToBCD((byte)ExpiryTime.Month));
                bw.Write(RVOSUtils.DecimalToBCD((byte)ExpiryTime.Day));
                bw.Write(RVOSUtils.DecimalToBCD((byte)ExpiryTime.Hour));
                // Seconds are not written, and Deserialize sets seconds to 0, so a round trip
                // truncates ExpiryTime to the minute.
                bw.Write(RVOSUtils.DecimalToBCD((byte)ExpiryTime.Minute));
                _bytes = ms.ToArray();
            }
        }

        public void Deserialize(byte[] bytes)
        {
            using (var ms = new MemoryStream(bytes))
            using (var br = new BinaryReader(ms))
            {
                // The four id bytes come first, little-endian as BinaryWriter wrote them, then six
                // date bytes. That makes ten bytes in all, as the list's Deserialize expects.
                Id = br.ReadUInt32();
                byte[] dateOfExpiry = br.ReadBytes(6);
                // Decoded values that form no valid date, such as month 0, make the DateTime
                // constructor throw ArgumentOutOfRangeException.
                ExpiryTime = new DateTime(
                    RVOSUtils.BCDToDecimal(dateOfExpiry[0]) * 100 + RVOSUtils.BCDToDecimal(dateOfExpiry[1]),
                    RVOSUtils.BCDToDecimal(dateOfExpiry[2]),
                    RVOSUtils.BCDToDecimal(dateOfExpiry[3]),
                    RVOSUtils.BCDToDecimal(dateOfExpiry[4]),
                    RVOSUtils.BCDToDecimal(dateOfExpiry[5]),
                    0
                );
            }
        }

        public byte[] GetBytes
        {
            get
            {
                Serialize();
                return _bytes;
            }
        }

    }

}
