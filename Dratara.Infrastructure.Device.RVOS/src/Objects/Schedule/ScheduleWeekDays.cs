/*
 * Maps seven weekday flags to the low seven bits of one byte and back, with Monday in bit 0
 * through Sunday in bit 6.
 */
namespace Dratara.Infrastructure.Device.RVOS.Objects.Schedule
{
    public class ScheduleWeekDays
    {
        public bool Monday;
        public bool Tuesday;
        public bool Wednesday;
        public bool Thursday;
        public bool Friday;
        public bool Saturday;
        public bool Sunday;

        public ScheduleWeekDays()
        {

        }

        public ScheduleWeekDays(byte value)
        {
            // Bit 7 marks a byte that is not a weekday set, such as the 0xFF slot fill, and makes
            // the constructor throw.
            if ((value & (1 << 7)) == (1 << 7))
            {
                throw new RVOSScheduleException("Not a valid schedule week days");
            }
            Monday = (value & (1 << 0)) == (1<<0);
            Tuesday = (value & (1 << 1)) == (1 << 1);
            Wednesday = (value & (1 << 2)) == (1 << 2);
            Thursday = (value & (1 << 3)) == (1 << 3);
            Friday = (value & (1 << 4)) == (1 << 4);
            Saturday = (value & (1 << 5)) == (1 << 5);
            Sunday = (value & (1 << 6)) == (1 << 6);
        }

        public byte GetByte()
        {
            // Bit 7 is never set here, so the result always passes the byte constructor; Monday to
            // Friday gives 0x1F.
            byte buffer = 0;

            buffer |= (byte)(Monday ? (1 << 0) : 0);
            buffer |= (byte)(Tuesday ? (1 << 1) : 0);
            buffer |= (byte)(Wednesday ? (1 << 2) : 0);
            buffer |= (byte)(Thursday ? (1 << 3) : 0);
            buffer |= (byte)(Friday ? (1 << 4) : 0);
            buffer |= (byte)(Saturday ? (1 << 5) : 0);
            buffer |= (byte)(Sunday ? (1 << 6) : 0);

            return buffer;
        }

        static public int GetScheduleWeekDaysSize { get => 1;  }
    }
}
