using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Dratara.Infrastructure.Device.RVOS.Objects;

namespace Dratara.Infrastructure.Device.RVOS.Objects.DeviceParameters
{
    /// <summary>
    /// Device parameter list kept as plain text lines between START; and STOP; markers inside an
    /// RVOSFile of type PARAMETERS.
    /// </summary>
    public class RVOSDeviceParameters : RVOSObject, IRVOSObject
    {
        public List<Parameter> Parameters;

        public RVOSFile File { get; set; }

        public RVOSDeviceParameters(byte[] bytes)
        {
            File = new RVOSFile(bytes)
            {
                Type = RVOSFile.RVOSFileType.PARAMETERS
            };
            Parameters = new List<Parameter>();
            // Parameters must exist before Deserialize, which appends to the list rather than
            // replacing it.
            Deserialize();
        }

        public RVOSDeviceParameters()
        {
            File = new RVOSFile
            {
                Type = RVOSFile.RVOSFileType.PARAMETERS
            };
            Parameters = new List<Parameter>();
        }

        public RVOSDeviceParameters(RVOSFile file)
        {
            Parameters = new List<Parameter>();
            File = file;
            Deserialize();
        }

        /// <inheritdoc />
        /// <summary>
        /// Converts parameters to byte array
        /// </summary>
        public void Serialize()
        {
            using (var ms = new MemoryStream())
            {
                using(var bw = new BinaryWriter(ms))
                {
                    // Writing a char array through BinaryWriter uses its default UTF-8 encoding,
                    // while Deserialize reads the bytes back as ASCII; keys and values should stay
                    // ASCII for the round trip to hold.
                    bw.Write((@"START;" + "\r\n").ToCharArray());
                    foreach (var el in Parameters)
                    {
                        bw.Write((el.Key + "=" + el.Value + ";\r\n").ToCharArray());
                    }
                    bw.Write((@"STOP;" + "\r\n").ToCharArray());
                    
                }
                File.Data = ms.ToArray();
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Converts byte arrays into parameters
        /// </summary>
        public void Deserialize()
        {
            string s = Encoding.ASCII.GetString(File.Data);
            // Splitting on the characters ';', '\r' and '\n' separately, with empty entries
            // removed, turns "START;\r\nA=1;\r\nSTOP;\r\n" into START, A=1, STOP; a value that
            // itself contains ';' or a line break would be cut into separate entries.
            var arr = s.Split((@";" + "\r\n").ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
          
            foreach (var el in arr)
            {
                // The START and STOP markers written by Serialize are dropped here, so every other
                // entry must be a key=value pair.
                if (el != "START" && el != "STOP")
                {
                    Parameters.Add(new Parameter(el));
                }
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Converts encrypted bytes into parameters
        /// </summary>
        public void Decrypt(byte[] bytes)
        {
            DecryptData(bytes);
            // The decrypted plain data is parsed as a complete file, so the previous File, its
            // Type and the parameters read before are replaced.
            File = new RVOSFile(PlainData);
            Parameters = new List<Parameter>();
            Deserialize();
        }

        /// <inheritdoc />
        /// <summary>
        /// Returns decrypted file
        /// </summary>
        public byte[] GetBytes
        {
            get
            {
                // Serialize runs first so the returned file always reflects the current Parameters
                // list.
                Serialize();
                return File.GetFile();
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Returns encrypted file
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

        /// <inheritdoc />
        /// <summary>
        /// Returns encrypted file with header
        /// </summary>
        public byte[] GetEncryptedBytesWithHeader
        {
            get
            {
                Serialize();
                PlainData = File.GetFile();
                EncryptData();
                return GetEncryptedSingleFileWithHeader();
            }
        }
    }

    public class Parameter
    {
        /// <summary>
        /// Gets parameter key
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// Gets parameter value
        /// </summary>
        public string Value { get; set; }

        public Parameter(string keyValueString)
        {
            // The key ends at the first '=', so "A=1=2" has the value "1=2", and a string with no
            // '=' throws IndexOutOfRangeException at arr[1].
            var arr = keyValueString.Split(new[] { '=' }, 2);
            Key = arr[0];
            Value = arr[1];
        }

        public Parameter()
        {
        }

        public override string ToString()
        {
            return this.Key + "=" + this.Value;
        }
    }
}
