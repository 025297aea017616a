using System.Linq;

namespace Dratara.Infrastructure.Device.RVOS.Utils
{
    /// <summary>
    /// Modbus CRC-16 helpers; every overload starts from or continues a 0xffff seed, so splitting
    /// data across calls gives the same result as one call.
    /// </summary>
    public class ModbusCRC16
    {
        #region private methods

        ///<summary>
        /// ModbusCRC16 computation
        /// Computes the Modbus-CRC16 in an incremental fashion. The first time the method is called, pass in a value
        /// of 0xffff for the crcValue to seed the command. Subsequently you should pass in the return value from the
        /// previous call and continue until all bytes are computed.
        /// See en.wikipedia.org/wiki/Cyclical_redundancy_check for an explanation of the algorithm.
        ///</summary>
        private static ushort UpdateCRC16Value(ushort crcValue, byte dataByte)
        {
            // High byte of the running CRC XOR the new byte, kept to 8 bits.
            ushort temp = (ushort)((((crcValue >> 8) ^ dataByte) & 0xff));
            // Folds the high nibble into the low nibble; this is the table-free form of the byte
            // step.
            temp ^= (ushort)(temp >> 4);
            
            // Shifts the CRC up one byte and mixes in the folded value at three positions; the
            // casts keep every term within 16 bits.
            crcValue = (ushort)(((ushort)(crcValue << 8) ^ (ushort)(temp << 12) ^ (ushort)(temp << 5) ^ (ushort)temp) & (ushort)0xffff);

            return crcValue;
        }
        #endregion

        #region public methods
        ///<summary>CRC computation</summary>
        ///<param name="dataBytes"> The byte array</param>
        ///<param name="dataLength"> The length of data bytes used for CRC calculation</param>
        ///<returns>The 16 bit CRC value, ready for appending to the byte array.</returns>
        public static ushort Calculate(byte[] dataBytes, int dataLength)
        {
            // prime the pump with the seed value of 0xffff
            ushort crcValue = 0xffff;

            // Only the first dataLength bytes are used; a length above the array size throws
            // IndexOutOfRangeException.
            for (int counter = 0; counter < dataLength; counter++)
            {
                crcValue = UpdateCRC16Value(crcValue, dataBytes[counter]);
            }

            return crcValue;
        }
        ///<summary>CRC computation</summary>
        ///<param name="dataBytes"> The bytes used for CRC calculation</param>
        ///<returns>The 16 bit CRC value</returns>
        public static ushort Calculate(byte[] dataBytes)
        {
            // Same seed as the length-limited overload, so both give equal results over the whole
            // array.
            ushort crcValue = 0xffff;

            foreach (byte dataByte in dataBytes)
            {
                crcValue = UpdateCRC16Value(crcValue, dataByte);
            }

            return crcValue;
        }
        ///<summary>CRC computation</summary>
        ///<param name="crcValue"> Seed CRC value. To start a new command, pass in an initial CRC value of 0xffff. 
        ///Else pass in the return value from the previous calculation. Passing in the previous CRC value allows the CRC to 
        ///be calculated in increments.</param>
        ///<param name="dataBytes"> The bytes used in the CRC calculation</param>
        ///<returns>The updated 16 bit CRC value</returns>
        public static ushort Calculate(ushort crcValue, byte[] dataBytes)
        {
            // Continues from the caller's CRC, letting one checksum span several buffers, for
            // example IV then ciphertext.
            foreach (byte dataByte in dataBytes)
            {
                crcValue = UpdateCRC16Value(crcValue, dataByte);
            }

            return crcValue;
        }
        #endregion
    }
}
