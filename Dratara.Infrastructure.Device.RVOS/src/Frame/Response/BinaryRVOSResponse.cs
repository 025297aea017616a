/*
 * Reads a binary 'OSS' file made of a 32-byte header followed by the payload. Bytes 0-2 hold the
 * magic, byte 3 a header checksum, bytes 4-5 a Modbus CRC16, and bytes 11-15 the creation time in
 * BCD. Bytes 16-31 hold the IV, and Response begins after them.
 */
using System;
using System.Linq;
using Dratara.Infrastructure.Device.RVOS.Frame.Response.Base;
using Dratara.Infrastructure.Device.RVOS.Frame.Response.Frame;
using Dratara.Infrastructure.Device.RVOS.Utils;

namespace Dratara.Infrastructure.Device.RVOS.Frame.Response
{
    public class BinaryRVOSResponse : RVOSResponse
    {
        private byte[] _response;
        private DateTime _fileCreationDate;
        private bool _isValid;
        private byte[] _iv;

        public BinaryRVOSResponse(RVOSResponseFrame responseFrame) : base(responseFrame)
        {
        }

        private bool ValidateFileType()
        {
            return _response[0] == 'O' && _response[1] == 'S' && _response[2] == 'S';
        }
        
        private bool ValidateVersion()
        {
            return _response[0] == 0 && _response[1] == 1;
        }

        private bool ValidateHeaderChecksum()
        {
            var checksum = 0;
            
            // The sum covers every byte from index 4 to the end, payload included. For example, a
            // sum of 300 requires byte 3 to be 44 (300 % 256).
            foreach (var data in _response.Skip(4))
            {
                checksum += data;
            }
            
            return _response[3] == checksum % 256;
        }
        
        private bool ValidatePayloadChecksum()
        {
            // BitConverter reads the CRC in the host's byte order. The CRC covers everything from
            // byte 16 on, which is the IV plus the payload.
            var checksum = BitConverter.ToUInt16(_response, 4);
            return checksum == ModbusCRC16.Calculate(_response.Skip(16).ToArray());
        }

        private void GetFileCreationDate()
        {
            // The header holds year-2000, month, day, hour and minute, each in BCD.
            _fileCreationDate = new DateTime(RVOSUtils.BCDToDecimal(_response[11]) + 2000, RVOSUtils.BCDToDecimal(_response[12]),
                RVOSUtils.BCDToDecimal(_response[13]), RVOSUtils.BCDToDecimal(_response[14]), RVOSUtils.BCDToDecimal(_response[15]), 0);
        }

        public DateTime FileCreationDate => _fileCreationDate;

        protected override void ParseResponseBytes(byte[] resposeBytes)
        {
            _response = resposeBytes;
            // Validation runs before the IV and the date are read. If the date throws, for
            // instance on a BCD month of 0x00, _isValid and _iv are already set and the base
            // constructor logs the error.
            _isValid = ValidateFileType() && ValidateHeaderChecksum() && ValidatePayloadChecksum();
            _iv = _response.Skip(16).Take(16).ToArray();
            GetFileCreationDate();
        }

        public byte[] IV => _iv;

        public byte[] Response => _response.Skip(32).ToArray();
    }
}
