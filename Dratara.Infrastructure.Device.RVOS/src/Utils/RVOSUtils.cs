/*
 * Converts between a decimal value and packed BCD, one digit per nibble: 45 becomes 0x45, and 0x45
 * becomes 45.
 */
namespace Dratara.Infrastructure.Device.RVOS.Utils
{
    public class RVOSUtils
    {
        public static byte DecimalToBCD(byte dec)
        {
            return (byte)(((dec / 10) * 16) + (dec % 10));
        }
        public static byte BCDToDecimal(byte bcd)
        {
            return (byte)((bcd & 0x0f) + ((bcd >> 4) * 10));
        }
    }
}
