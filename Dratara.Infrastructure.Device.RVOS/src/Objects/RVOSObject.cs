/*
 * Holds a plaintext buffer with its AES key and IV and produces an encrypted container: a 16-byte
 * header, then the IV, then the zero-padded ciphertext. EncryptData fills the private ciphertext
 * that GetEncryptedFileWithHeader frames, so encryption has to happen first, and
 * EncryptAndAddFileHeader runs the two in that order. DecryptData works the other way and replaces
 * PlainData.
 */
using Dratara.Infrastructure.Device.RVOS.Utils;
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace Dratara.Infrastructure.Device.RVOS.Objects
{
    public class RVOSObject
    {
        public byte[] Key { get; set; }
        public byte[] IV { get; set; }
        public byte[] PlainData;

        private byte[] _encryptedBytes;

        /// <summary>
        /// Counts the zero bytes needed to bring PlainData to a multiple of the 16-byte AES block.
        /// For example, 20 bytes need 12, while 32 bytes need none.
        /// </summary>
        public Int32 GetPaddingLength()
        {
            int length = 16 - (PlainData.Length % 16);
            return length == 16 ? 0 : length;
        }

        private byte GetModuloSum(byte[] bytes)
        {
            int sum = 0;
            foreach (byte b in bytes)
            {
                sum += b;
            }

            return (byte)(sum % 256);
        }

        public byte[] GetEncryptedSingleFileWithHeader()
        {
            return GetEncryptedFileWithHeader(1);
        }

        public byte[] GetEncryptedFileWithHeader(UInt32 numberOfFiles)
        {
            // The CRC is seeded with 0xffff over the IV and then continued over the ciphertext, so
            // it covers both in that order.
            ushort crc = ModbusCRC16.Calculate(IV);
            
            crc = ModbusCRC16.Calculate(crc, _encryptedBytes);

            DateTime now = DateTime.Now;

            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write('O');
                    bw.Write('S');
                    bw.Write('S');
                    // Placeholder for the checksum, which is written into byte 3 once the rest of
                    // the header exists.
                    bw.Write((byte)0);
                    bw.Write(crc);
                    bw.Write((byte)0);
                    bw.Write((byte)1);
                    bw.Write((UInt16)numberOfFiles);
                    bw.Write((byte)0);
                    // The creation time takes five BCD bytes, taken from local time: years since
                    // 2000, month, day, hour and minute.
                    bw.Write(RVOSUtils.DecimalToBCD((byte)(now.Year - 2000)));
                    bw.Write(RVOSUtils.DecimalToBCD((byte)now.Month));
                    bw.Write(RVOSUtils.DecimalToBCD((byte)now.Day));
                    bw.Write(RVOSUtils.DecimalToBCD((byte)now.Hour));
                    bw.Write(RVOSUtils.DecimalToBCD((byte)now.Minute));
                    bw.Write(IV);
                    bw.Write(_encryptedBytes);
                }

                byte[] data = ms.ToArray();

                // Byte 3 becomes the sum, modulo 256, of header bytes 4 through 15: the CRC, the
                // fixed bytes, the file count and the timestamp. It can only be computed after
                // those bytes are written.
                data[3] = GetModuloSum(data.Skip(4).Take(12).ToArray());

                return data;
            }
        }

        public byte[] EncryptAndAddFileHeader(UInt32 numberOfFiles)
        {
            EncryptData();
            return GetEncryptedFileWithHeader(numberOfFiles);
        }

        protected byte[] EncryptData()
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                aes.IV = IV;
                // No padding mode is applied, so the input must already be a whole number of
                // blocks; the zero fill written after PlainData supplies that. The cipher mode
                // stays at the library default, CBC.
                aes.Padding = PaddingMode.None;




                var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {
                        using (BinaryWriter bw = new BinaryWriter(cs))
                        {
                            bw.Write(PlainData);
                            // Add padding zeros
                            bw.Write(new byte[GetPaddingLength()]);
                        }

                        // Disposing the BinaryWriter closes the CryptoStream, which flushes the
                        // final block, so the ciphertext is complete before ToArray copies it.
                        _encryptedBytes = ms.ToArray();
                    }
                }
            }

            return _encryptedBytes;
        }

        protected void DecryptData(byte[] encryptedBytes)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                aes.IV = IV;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.Zeros; 

                var dec = aes.CreateDecryptor(aes.Key, aes.IV);

                using (MemoryStream ms = new MemoryStream(encryptedBytes))
                {
                    using (CryptoStream cs = new CryptoStream(ms, dec, CryptoStreamMode.Read))
                    {

                        using (BinaryReader br = new BinaryReader(cs))
                        {
                            PlainData = br.ReadBytes(encryptedBytes.Length);
                        }
                    }
                }
            }
        }
    }
}
