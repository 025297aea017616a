/*
 * Builds and parses a framed sub-file made of a 4-byte header, a 4-byte little-endian payload
 * length and then the payload. The header holds a type letter and an index field. GetFile and
 * GetHeader write this frame from Type, Index and Data, and the byte constructor runs ParseHeader
 * to fill those same three members back from a frame. Callers building a file must set Type, Index
 * and Data before calling GetFile.
 */
using Dratara.Infrastructure.Device.RVOS.Utils;
using System;
using System.IO;
using System.Linq;

namespace Dratara.Infrastructure.Device.RVOS.Objects
{
    public class RVOSFile
    {
        public enum RVOSFileType
        {
            CREDENTIAL,
            SCHEDULES,
            BLACKLIST,
            PARAMETERS
        }

        /// <summary>
        /// Raw frame kept from the byte constructor; only ParseHeader reads it.
        /// </summary>
        private byte[] _bytes;

        public RVOSFile()
        {
        }

        public RVOSFile(byte[] bytes)
        {
            _bytes = bytes;
            ParseHeader();
        }

        public UInt32 Index { get; set; }
        public byte[] Data { get; set; }
        public RVOSFileType Type;

        public byte[] GetFile()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write(GetHeader());
                    bw.Write(Data);
                }

                return ms.ToArray();
            }
        }

        public byte[] GetHeader()
        {
            byte[] buffer = new byte[3];
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    switch (Type)
                    {
                        case RVOSFileType.CREDENTIAL:
                            {
                                // Credential indexes are split into three base-100 digits, each
                                // stored as one BCD byte, most significant first. For Index 1234
                                // the digits are 0, 12 and 34, and the bytes are 0x00, 0x12 and
                                // 0x34.
                                if (Index > 4095) throw new RVOSFileException("Credential index out of range (0..4095)");

                                // BinaryWriter encodes a char as UTF-8 by default, so the ASCII
                                // type letter takes exactly one byte and the header stays four
                                // bytes long.
                                bw.Write('C');

                                buffer[2] = (byte)(Index / 10000);
                                buffer[1] = (byte)((Index - (buffer[2] * 10000)) / 100);
                                buffer[0] = (byte)(Index - ((buffer[2] * 10000) + (buffer[1] * 100)));

                                bw.Write(RVOSUtils.DecimalToBCD(buffer[2]));
                                bw.Write(RVOSUtils.DecimalToBCD(buffer[1]));
                                bw.Write(RVOSUtils.DecimalToBCD(buffer[0]));

                                break;
                            }
                        case RVOSFileType.SCHEDULES:
                            {
                                // Schedule headers keep bytes 1 and 2 zero and carry the index as
                                // one BCD byte, so index 12 is written as 0x12.
                                if (Index > 15) throw new RVOSFileException("Schedule index out of range (0..15)");

                                bw.Write('S');
                                bw.Write((byte)0);
                                bw.Write((byte)0);
                                bw.Write(RVOSUtils.DecimalToBCD((byte)Index));

                                break;
                            }
                        case RVOSFileType.BLACKLIST:
                            {
                                bw.Write('B');
                                bw.Write(new byte[3]);
                                break;
                            }
                        case RVOSFileType.PARAMETERS:
                            {
                                bw.Write('P');
                                bw.Write(new byte[3]);
                                break;
                            }
                    }

                    // Data must be set here, because its length is written after the four header
                    // bytes as a little-endian UInt32.
                    bw.Write((UInt32)Data.Length);
                }

                return ms.ToArray();
            }
        }
        /// <summary>
        /// Reads four header bytes, then an Int32 length, then that many payload bytes. An
        /// unrecognized type letter leaves Type and Index at their current values while Data is
        /// still assigned.
        /// </summary>
        private void ParseHeader()
        {
            UInt32 index = 0;
            using (MemoryStream ms = new MemoryStream(_bytes))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    var header = br.ReadBytes(4);
                    Int32 length = br.ReadInt32();
                    var data = br.ReadBytes(length);

                    if (header[0] == 'C')
                    {
                        Type = RVOSFileType.CREDENTIAL;
                        // Reverses the credential encoding: BCD bytes 0x00, 0x12 and 0x34 give
                        // 0×10000 + 12×100 + 34 = 1234.
                        index = RVOSUtils.BCDToDecimal(header[1]) * (UInt32)10000;
                        index += RVOSUtils.BCDToDecimal(header[2]) * (UInt32)100;
                        index += RVOSUtils.BCDToDecimal(header[3]);
                        Index = index;
                    }
                    else if (header[0] == 'S')
                    {
                        Type = RVOSFileType.SCHEDULES;
                        // The writer puts the schedule index in header byte 3.
                        index = RVOSUtils.BCDToDecimal(header[3]);
                        Index = index;
                    }
                    else if (header[0] == 'B')
                    {
                        Type = RVOSFileType.BLACKLIST;
                    }
                    else if (header[0] == 'P')
                    {
                        Type = RVOSFileType.PARAMETERS;
                    }

                    Data = data;
                }
            }
        }
    }
}
