/*
 * Converts a credential between its properties and the data bytes of an RVOSFile. The record is a
 * little-endian uint id, eight PIN bytes of hex nibbles, and two six-byte date-times. These are
 * followed by a privilege count, an ASCII description of up to 32 bytes ended by a zero byte, and
 * four bytes per AccessPrivilege. Serialize writes that record into File.Data and Deserialize
 * reads it back. The byte getters call Serialize first, then pass File.GetFile() to the inherited
 * encryption and header helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Dratara.Infrastructure.Device.RVOS.Utils;

namespace Dratara.Infrastructure.Device.RVOS.Objects.Credential
{
    /// <inheritdoc />
    /// <summary>
    /// Represents credential object in file system
    /// </summary>
    public class RVOSCredential : RVOSObject, IRVOSObject
    {
        /// <inheritdoc />
        public RVOSCredential(byte[] bytes)
        {
            File = new RVOSFile(bytes)
            {
                Type = RVOSFile.RVOSFileType.CREDENTIAL
            };
            Deserialize();
        }

        /// <inheritdoc />
        public RVOSCredential(RVOSFile file)
        {
            File = file;
            Deserialize(); 
        }

        /// <summary>
        /// AccessPrivileges, PinCode and Description stay null here, and all three must be set
        /// before Serialize, which dereferences each of them.
        /// </summary>
        public RVOSCredential()
        {
            File = new RVOSFile
            {
                Type = RVOSFile.RVOSFileType.CREDENTIAL
            };
        }

        public uint Id { get; set; }

        public string PinCode { get; set; }

        public DateTime ValidFrom { get; set; }

        public DateTime ValidTo { get; set; }

        public string Description { get; set; }

        public IList<AccessPrivilege> AccessPrivileges { get; set; }

        public RVOSFile File { get; set; }

        /// <summary>
        /// Converts object to byte array
        /// </summary>
        public void Serialize()
        {
            byte[] desc;
            using (var plain = new MemoryStream())
            using (var br = new BinaryWriter(plain))
            {
                br.Write(Id);
                try
                {
                    // '*' becomes the nibble a, and the string is padded with f to 16 hex digits.
                    // For example, "1234*" becomes "1234afffffffffff", which is written as 12 34
                    // AF FF FF FF FF FF.
                    string pinFormatted  = PinCode.Replace('*', 'a').PadRight(16, 'f');
                    // More than 16 characters, a non-hex character or a null PinCode all end up in
                    // the catch below as RVOSCredentialException.
                    if (pinFormatted.Length > 16) throw new FormatException();
                    // Each even offset takes two hex digits, giving exactly 8 bytes from the 16
                    // characters.
                    byte[] bytes = Enumerable.Range(0, pinFormatted.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(pinFormatted.Substring(x, 2), 16)).ToArray();
                    br.Write(bytes);
                }
                catch (Exception)
                {
                    throw new RVOSCredentialException("Incorrect PIN code format");
                }

                // ValidFrom 2024-01-31 08:05 is written as 20, 24, 1, 31, 8, 5 through
                // DecimalToBCD. Seconds are not stored, so dates come back truncated to the
                // minute.
                br.Write(RVOSUtils.DecimalToBCD((byte) (ValidFrom.Year / 100)));
                br.Write(RVOSUtils.DecimalToBCD((byte) (ValidFrom.Year % 100)));
                br.Write(RVOSUtils.DecimalToBCD((byte) ValidFrom.Month));
                br.Write(RVOSUtils.DecimalToBCD((byte) ValidFrom.Day));
                br.Write(RVOSUtils.DecimalToBCD((byte) ValidFrom.Hour));
                br.Write(RVOSUtils.DecimalToBCD((byte) ValidFrom.Minute));

                br.Write(RVOSUtils.DecimalToBCD((byte) (ValidTo.Year / 100)));
                br.Write(RVOSUtils.DecimalToBCD((byte) (ValidTo.Year % 100)));
                br.Write(RVOSUtils.DecimalToBCD((byte) ValidTo.Month));
                br.Write(RVOSUtils.DecimalToBCD((byte) ValidTo.Day));
                br.Write(RVOSUtils.DecimalToBCD((byte) ValidTo.Hour));
                br.Write(RVOSUtils.DecimalToBCD((byte) ValidTo.Minute));

                // The count is cast to byte here, and Deserialize rejects counts above 128.
                br.Write((byte) AccessPrivileges.Count);
                desc = Encoding.ASCII.GetBytes(Description);
                // Characters outside ASCII become '?' under Encoding.ASCII, and anything past 32
                // bytes is dropped.
                if (desc.Length > 32)
                {
                    br.Write(desc.Take(32).ToArray());
                }
                else
                {
                    br.Write(desc);
                }
                // This zero byte ends the description, so the field takes between 1 and 33 bytes.
                br.Write((byte) 0);
                foreach (var ap in AccessPrivileges)
                {
                    br.Write(ap.GetBytes());
                }
                // File.Data is replaced only after every field is written, so a PIN error leaves
                // the previous data in place.
                File.Data = plain.ToArray();
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Decodes byte array to object
        /// </summary>
        public void Deserialize()
        {
            var descLen = 0;
            int noaccp = 0;
            byte[] pin;
            byte[] validFrom;
            byte[] validTo;
            var pinStringBuilding = new StringBuilder();
            var descStringBuilding = new StringBuilder();

            using (var plain = new MemoryStream(File.Data))
            using (var br = new BinaryReader(plain))
            {
                Id = br.ReadUInt32();
                pin = br.ReadBytes(8);
                // Decoding the earlier example, 0x12 and 0x34 give "1234". Then 0xAF appends '*'
                // for its high nibble a and stops, giving "1234*" back.
                foreach (var x in pin)
                {
                    // Nibbles above 10 end the PIN, and only F is allowed as padding; anything
                    // from B to E is rejected. A low F still keeps the high nibble before it.
                    if ((x >> 4) > 10)
                    {
                        if ((x >> 4) != 15)
                        {
                            throw new RVOSCredentialException("Incorrect PIN code format");
                        }
                        break;
                    }
                    if ((x & 0xf) > 10)
                    {
                        if ((x & 0xf) != 15)
                        {
                            throw new RVOSCredentialException("Incorrect PIN code format");
                        }
                        pinStringBuilding.Append((x >> 4) == 10 ? "*" : (x >> 4).ToString());
                        break;
                    }
                    // A nibble a ends the PIN as '*', so digits written after a '*' are not read
                    // back. For example, "12*34" returns as "12*".
                    if ((x >> 4) == 10)
                    {
                        pinStringBuilding.Append('*');
                        break;
                    }
                    pinStringBuilding.Append(x >> 4);
                    if ((x & 0xf) == 10)
                    {
                        pinStringBuilding.Append('*');
                        break;
                    }
                    pinStringBuilding.Append(x & 0xf);
                }
                // Eight bytes of digits with no a or f nibble give a 16-digit PIN.
                PinCode = pinStringBuilding.ToString();

                validFrom = br.ReadBytes(6);
                // Decoded values that form no valid date, such as month 0, make the DateTime
                // constructor throw ArgumentOutOfRangeException.
                ValidFrom = new DateTime(
                    RVOSUtils.BCDToDecimal(validFrom[0]) * 100 + RVOSUtils.BCDToDecimal(validFrom[1]),
                    RVOSUtils.BCDToDecimal(validFrom[2]),
                    RVOSUtils.BCDToDecimal(validFrom[3]),
                    RVOSUtils.BCDToDecimal(validFrom[4]),
                    RVOSUtils.BCDToDecimal(validFrom[5]),
                    0
                );

                validTo = br.ReadBytes(6);
                ValidTo = new DateTime(
                    RVOSUtils.BCDToDecimal(validTo[0]) * 100 + RVOSUtils.BCDToDecimal(validTo[1]),
                    RVOSUtils.BCDToDecimal(validTo[2]),
                    RVOSUtils.BCDToDecimal(validTo[3]),
                    RVOSUtils.BCDToDecimal(validTo[4]),
                    RVOSUtils.BCDToDecimal(validTo[5]),
                    0
                );

                noaccp = br.ReadByte();
                if (noaccp > 128)
                {
                    throw new RVOSCredentialException("Maximum access privileges entries exceeded");
                }
                Description = String.Empty;
                do
                {
                    // ReadChar decodes with the reader's default UTF-8 encoding, which reads each
                    // ASCII byte as one character.
                    var read = br.ReadChar();

                    if (read == 0x00)
                    {
                        break;
                    }
                    else
                    {
                        descStringBuilding.Append(read);
                    }

                    descLen++;
                } while (descLen < 32);

                Description = descStringBuilding.ToString();
                // After 32 characters with no zero, the next byte must be the terminator that
                // Serialize writes after a full-length description.
                if (descLen == 32 && br.ReadByte() != 0x00)
                {
                    throw new RVOSCredentialException("Description is not null terminated");
                }

                AccessPrivileges = new List<AccessPrivilege>();

                for (int i = 0; i < noaccp; i++)
                {
                    // A stream that ends early gives a short array, and AccessPrivilege throws
                    // when it indexes past the end.
                    AccessPrivileges.Add(new AccessPrivilege(br.ReadBytes(4)));
                }
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Converts encrypted array to object
        /// </summary>
        public void Decrypt(byte[] bytes)
        {
            DecryptData(bytes);
            File = new RVOSFile(PlainData);
            Deserialize();
        }

        /// <summary>
        /// Gets decrypted array
        /// </summary>
        public byte[] GetBytes
        {
            get
            {
                Serialize();
                return File.GetFile();
            }
        }

        /// <summary>
        /// Gets encrypted array 
        /// </summary>
        public byte[] GetEncryptedBytes
        {
            get
            {
                Serialize();
                PlainData = File.GetFile();
                return EncryptData();
            }
        }

        /// <summary>
        /// Gets encrypted array with header
        /// </summary>
        public byte[] GetEncryptedBytesWithHeader
        {
            get
            {
                Serialize();
                PlainData = File.GetFile();
                // The array from EncryptData is discarded, and the header helper is called after
                // it.
                EncryptData();
                return GetEncryptedSingleFileWithHeader();
            }
        }

        /// <summary>
        /// Gets encrypted array representing empty file with header
        /// </summary>
        public byte[] GetEncryptedEmptyBytesWithHeader
        {
            get
            {
                // This overwrites File.Data, but the properties are kept, and the next Serialize
                // rebuilds the data from them.
                File.Data = new byte[0];
                PlainData = File.GetFile();
                EncryptData();
                return GetEncryptedSingleFileWithHeader();
            }
        }
    }
}
