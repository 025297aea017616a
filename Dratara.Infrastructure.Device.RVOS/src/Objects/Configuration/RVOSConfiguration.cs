/*
 * Packs credential, schedule, blacklist and parameter files into one plain byte stream and parses
 * such a stream back. Serialize writes every credential, then the blacklist, then every schedule,
 * then the parameters, padding each with zeros to a multiple of 16 bytes. It also counts the files
 * in _numberOfFiles for the header getter. Deserialize walks the stream record by record and
 * dispatches on the first header byte, so records may come in any order. Both methods work on
 * PlainData, which Decrypt fills through DecryptData before parsing.
 */
using System.Collections.Generic;
using System.IO;
using Dratara.Infrastructure.Device.RVOS.Objects.Blacklist;
using Dratara.Infrastructure.Device.RVOS.Objects.Credential;
using Dratara.Infrastructure.Device.RVOS.Objects.DeviceParameters;
using Dratara.Infrastructure.Device.RVOS.Objects.Schedule;
using Dratara.Infrastructure.Device.RVOS.Utils;
using Dratara.Infrastructure.Device;

namespace Dratara.Infrastructure.Device.RVOS.Objects.Configuration
{
    public class RVOSConfiguration : RVOSObject, IRVOSObject, IConfiguration
    {
        public IList<RVOSCredential> Credentials;

        public IList<RVOSSchedule> Schedules;

        public RVOSBlacklist Blacklist;

        public RVOSDeviceParameters Parameters;
        /// <summary>
        /// Only Serialize sets this. GetEncryptedBytesWithHeader serializes before reading it, so
        /// the count matches the files just written: credentials plus schedules plus two.
        /// </summary>
        private uint _numberOfFiles = 0;

        public RVOSConfiguration()
        {
        }

        /// <summary>
        /// The bytes are taken as already decrypted plain data.
        /// </summary>
        public RVOSConfiguration(byte[] bytes)
        {
            PlainData = bytes;
            Deserialize();
        }

        /// <summary>
        /// Credentials, Blacklist, Schedules and Parameters must all be non-null. The parameterless
        /// constructor leaves them unset, so assign them or deserialize first.
        /// </summary>
        public void Serialize()
        {
            _numberOfFiles = 0;
            using (var plainFiles = new MemoryStream())
            using (var bw = new BinaryWriter(plainFiles))
            {
                foreach (var el in Credentials)
                {
                    _numberOfFiles++;
                    var credential = el.GetBytes;
                    var contentSize = credential.Length;
                    // Padding reaches the next multiple of 16. A 37-byte file gives 16 - 5 = 11
                    // zero bytes, for a total of 48. A 32-byte file gives mod 16, which is turned
                    // into no padding.
                    int mod = 16 - (contentSize % 16);
                    bw.Write(credential);
                    bw.Write(new byte[mod == 16 ? 0 : mod]);
                }
                _numberOfFiles++;
                var blacklist = Blacklist.GetBytes;
                var contentSizeB = blacklist.Length;
                int modB = 16 - (contentSizeB % 16);
                bw.Write(blacklist);
                bw.Write(new byte[modB == 16 ? 0 : modB]);

                foreach (var el in Schedules)
                {
                    _numberOfFiles++;
                    var content = el.GetBytes;
                    var contentSize = content.Length;
                    int mod = 16 - (contentSize % 16);
                    bw.Write(content);
                    bw.Write(new byte[mod == 16 ? 0 : mod]);
                }
                _numberOfFiles++;
                var parameters = Parameters.GetBytes;
                var contentSizeP = parameters.Length;
                int modP = 16 - (contentSizeP % 16);
                bw.Write(parameters);
                bw.Write(new byte[modP == 16 ? 0 : modP]);

                PlainData = plainFiles.ToArray();
            }
        }

        public void Decrypt(byte[] bytes)
        {
            DecryptData(bytes);
            Deserialize();
        }

        public void Deserialize()
        {
            // All four members are recreated so that repeated parsing does not accumulate. If the
            // stream has no blacklist or parameters record, the empty defaults remain.
            Credentials = new List<RVOSCredential>();
            Schedules = new List<RVOSSchedule>();
            Blacklist = new RVOSBlacklist();
            Parameters = new RVOSDeviceParameters();

            using (var plainFiles = new MemoryStream(PlainData))
            using (var br = new BinaryReader(plainFiles))
            {
                while (!(br.BaseStream.Length == br.BaseStream.Position))
                {
                    // Each record is 4 header bytes, a little-endian Int32 size, then size content
                    // bytes. A stream cut inside the size makes ReadInt32 throw
                    // EndOfStreamException, a negative size makes ReadBytes throw, and short
                    // content comes back as fewer bytes.
                    var header = br.ReadBytes(4);
                    var size = br.ReadInt32();
                    var content = br.ReadBytes(size);

                    if (header[0] == 0x43)
                    {
                        // The credential index is built from header bytes 1 to 3 as three decimal
                        // pairs. Bytes decoding to 1, 23 and 45 give 1 * 10000 + 23 * 100 + 45 =
                        // 12345.
                        uint index = RVOSUtils.BCDToDecimal(header[1])*(uint)10000;
                        index += RVOSUtils.BCDToDecimal(header[2]) * (uint)100;
                        index += RVOSUtils.BCDToDecimal(header[3]);

                        var rVOSFile = new RVOSFile
                        {
                            Data = content,
                            Index = index,
                            Type = RVOSFile.RVOSFileType.CREDENTIAL,
                        };

                        Credentials.Add(new RVOSCredential(rVOSFile));

                    } else if (header[0] == 0x53)
                    {
                        // Schedules take their index only from header byte 3, and bytes 1 and 2
                        // are ignored.
                        uint index = RVOSUtils.BCDToDecimal(header[3]);

                        var rVOSFile = new RVOSFile
                        {
                            Data = content,
                            Index = index,
                            Type = RVOSFile.RVOSFileType.SCHEDULES,
                        };

                        Schedules.Add(new RVOSSchedule(rVOSFile));
                        
                    } else if (header[0] == 0x42)
                    {
                        
                        var rVOSFile = new RVOSFile
                        {
                            Data = content,
                            Type = RVOSFile.RVOSFileType.BLACKLIST,
                        };

                        // A later blacklist record replaces an earlier one, and a later parameters
                        // record does the same below.
                        Blacklist = new RVOSBlacklist(rVOSFile);
                    } else if (header[0] == 0x50)
                    {
                        
                        var rVOSFile = new RVOSFile
                        {
                            Data = content,
                            Type = RVOSFile.RVOSFileType.PARAMETERS,
                        };

                        Parameters = new RVOSDeviceParameters(rVOSFile);
                        
                    }
                    else
                    {
                        // Any other first header byte stops parsing, and the records read before
                        // it remain in the lists.
                        throw new RVOSConfigurationException("Configuration file format corrupted");
                    }

                    // Padding is measured over the whole record including its 8 header bytes. Size
                    // 37 gives 45 % 16 = 13, so 3 bytes are skipped to reach 48. Serialize pads
                    // the length of each file's bytes instead, so the two agree when those bytes
                    // carry the same 4 + 4 header.
                    var mod = 16 - ((8 + size) % 16);
                    br.ReadBytes(mod == 16 ? 0 : mod);
                }
            }
        }

        /// <inheritdoc />
        public byte[] GetBytes
        {
            get
            {
                Serialize();
                return PlainData;
            }
        }

        /// <inheritdoc />
        public byte[] GetEncryptedBytes
        {
            get
            {
                Serialize();
                return EncryptData();
            }
        }

        /// <summary>
        /// Gets encrypted file with header 
        /// </summary>
        public byte[] GetEncryptedBytesWithHeader
        {
            get
            {
                Serialize();
                // The returned array is not used. The header is built after encryption, using the
                // file count that Serialize just set.
                EncryptData();
                return GetEncryptedFileWithHeader(_numberOfFiles);
            }
        }
    }
}
