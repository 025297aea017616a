/*
 * Runs a two-way AES challenge-response with the peer and then signs strings with AES-CMAC under a
 * derived session key. The constructor draws the local random rndK1.
 * GetExternalAuthenticationValue answers the peer's challenge by encrypting rndK1 followed by that
 * challenge. GetInternalAuthenticationValue issues a fresh random challenge, rndK2.
 * VerifyInternalAuthentication decrypts the reply, checks that rndK2 came back and, on a match,
 * builds the session key from rndK1 and the peer's rndS2. Calls must follow this order, and
 * GetMacOfString needs a successful verification first.
 */
using System.Linq;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Dratara.Infrastructure.Device.RVOS.Frame
{
    public class RVOSAuthentication
    {
        private CMac _cmac;
        private RandomNumberGenerator _rnd;
        private byte[] _rndS1;
        private byte[] _rndS2;
        private byte[] _rndK1;
        private byte[] _rndK2;
        private byte[] _sessionKey;
        private bool _isAuthenticated;

        public byte[] Key { get; set; }

        public byte[] IV { get; set; }

        public RVOSAuthentication(byte[] key)
        {
            Key = key;
            // This all-zero IV serves both the encrypt and the decrypt step unless a caller
            // replaces it.
            IV = new byte[16];

            _rnd = RandomNumberGenerator.Create();
            
            // The 128 is the MAC size in bits, so DoFinal writes 16 bytes.
            _cmac = new CMac(new AesEngine(), 128);
            
            _rndK1 = new byte[16];
            _rnd.GetBytes(_rndK1);
        }

        /// <summary>
        /// Two hex digits make one byte, in either case, so "0aFF" gives {0x0A, 0xFF}. With an
        /// odd-length string the last Substring throws.
        /// </summary>
        internal static byte[] StringToByteArray(string hex)
        {
            int bytesCount = hex.Length;
            byte[] data = new byte[bytesCount / 2];
            for (int index = 0; index < bytesCount; index += 2)
            {
                data[index / 2] = Convert.ToByte(hex.Substring(index, 2), 16);
            }
            
            return data;
        }
        
        public string GetExternalAuthenticationValue(string rndS1)
        {
            _rndS1 = StringToByteArray(rndS1);
            
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                aes.IV = IV;
                aes.Mode = CipherMode.CBC;
                // Without padding the plaintext must fill whole 16-byte blocks. rndK1 is 16 bytes,
                // so the challenge must be a multiple of 16 too. For example, 32 hex digits give
                // 16 bytes, which encrypt to 32 bytes, returned as 64 hex digits.
                aes.Padding = PaddingMode.None;
                var cryptoTransform = aes.CreateEncryptor(aes.Key, aes.IV);
                
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
                    {
                        using (var writer = new BinaryWriter(cryptoStream))
                        {
                            writer.Write(_rndK1);
                            writer.Write(_rndS1);
                        }
                    }

                    // This runs after the CryptoStream is disposed, because disposing it flushes
                    // the final block into memoryStream.
                    var encrypted = memoryStream.ToArray();
                    return BitConverter.ToString(encrypted).Replace("-", string.Empty).ToLower();
                }
            }
        }

        public string GetInternalAuthenticationValue()
        {
            _rndK2 = new byte[16];
            _rnd.GetBytes(_rndK2);
            return BitConverter.ToString(_rndK2).Replace("-", string.Empty).ToLower();
        }

        public bool VerifyInternalAuthentication(string value)
        {
            var rndKS2 = StringToByteArray(value);
            byte[] rndK2;
            
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                aes.IV = IV;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.Zeros;
                var cryptoTransform = aes.CreateDecryptor(aes.Key, aes.IV);

                using (var memoryStream = new MemoryStream(rndKS2))
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Read))
                    {
                        using (var reader = new BinaryReader(cryptoStream))
                        {
                            // The decrypted reply holds the peer's random first and the echo of
                            // rndK2 second. A reply shorter than 32 bytes leaves rndK2 short, and
                            // the comparison fails.
                            _rndS2 = reader.ReadBytes(16);
                            rndK2 = reader.ReadBytes(16);
                        }
                    }
                }
            }

            // Only GetInternalAuthenticationValue sets _rndK2, so it must be called before this
            // method.
            _isAuthenticated = _rndK2.SequenceEqual(rndK2);
            
            if(_isAuthenticated)
                PrepareSessionKey();
            
            return _isAuthenticated;
        }

        public string GetMacOfString(string inputString)
        {
            var data = Encoding.ASCII.GetBytes(inputString);
            
            var mac = new byte[16];
            // Calling Init with the session key resets the MAC on every call. Until a successful
            // VerifyInternalAuthentication, _sessionKey is still null.
            _cmac.Init(new KeyParameter(_sessionKey));
            _cmac.BlockUpdate(data, 0, data.Length);
            _cmac.DoFinal(mac, 0);

            return BitConverter.ToString(mac).Replace("-", string.Empty).ToLower();
        }

        /// <summary>
        /// The key is built from bytes 0-3 of rndK1, then bytes 0-3 of rndS2, then bytes 12-15 of
        /// rndK1, then bytes 12-15 of rndS2.
        /// </summary>
        private void PrepareSessionKey()
        {
            _sessionKey = new byte[16];
            _sessionKey[0] = _rndK1[0];
            _sessionKey[1] = _rndK1[1];
            _sessionKey[2] = _rndK1[2];
            _sessionKey[3] = _rndK1[3];
            _sessionKey[4] = _rndS2[0];
            _sessionKey[5] = _rndS2[1];
            _sessionKey[6] = _rndS2[2];
            _sessionKey[7] = _rndS2[3];
            _sessionKey[8] = _rndK1[12];
            _sessionKey[9] = _rndK1[13];
            _sessionKey[10] = _rndK1[14];
            _sessionKey[11] = _rndK1[15];
            _sessionKey[12] = _rndS2[12];
            _sessionKey[13] = _rndS2[13];
            _sessionKey[14] = _rndS2[14];
            _sessionKey[15] = _rndS2[15];
        }

        public bool IsAutheticated => _isAuthenticated;
    }
}
