/*
 * Holds one from–to time range and converts it to and from four BCD bytes: from-hour, from-minute,
 * to-hour and to-minute. Seconds are dropped.
 */
using Dratara.Infrastructure.Device.RVOS.Utils;
using System;
using System.Linq;
using System.Security.Cryptography;

namespace Dratara.Infrastructure.Device.RVOS.Objects.Schedule
{
    public class ScheduleTimePeriod
    {
        public TimeSpan TimeFrom;
        public TimeSpan TimeTo;

        public ScheduleTimePeriod()
        {
        }

        /// <summary>
        /// Out-of-range hours or minutes throw RVOSScheduleException, which callers use to drop
        /// empty slots. For example, bytes 0x08 0x30 0x17 0x45 give 08:30 to 17:45.
        /// </summary>
        public ScheduleTimePeriod(byte[] bytes)
        {
            byte hours = RVOSUtils.BCDToDecimal(bytes[0]);
            byte minutes = RVOSUtils.BCDToDecimal(bytes[1]);

            if (hours > 23 || minutes > 59) throw new RVOSScheduleException("Not a valid time-from value");

            TimeFrom = new TimeSpan(hours, minutes, 0);

            hours = RVOSUtils.BCDToDecimal(bytes[2]);
            minutes = RVOSUtils.BCDToDecimal(bytes[3]);

            if (hours > 23 || minutes > 59) throw new RVOSScheduleException("Not a valid time-to value");

            TimeTo = new TimeSpan(hours, minutes, 0);
        }

        /// <summary>
        /// A period of 00:00 to 00:00 marks an unused slot and counts as valid. Any other period
        /// needs its start strictly before its end, so 10:00–10:00 fails.
        /// </summary>
        public bool IsValid()
        {
            if (TimeFrom.TotalSeconds == 0 && TimeTo.TotalSeconds == 0)
            {
                // both zero is an empty timeperiod (not defined), still valid
                return true;
            }
            return TimeFrom < TimeTo;
        }

        public byte[] GetBytes()
        {
            byte[] bytes = new byte[GetScheduleTimeSize];

            bytes[0] = RVOSUtils.DecimalToBCD((byte)TimeFrom.Hours);
            bytes[1] = RVOSUtils.DecimalToBCD((byte)TimeFrom.Minutes);
            bytes[2] = RVOSUtils.DecimalToBCD((byte)TimeTo.Hours);
            bytes[3] = RVOSUtils.DecimalToBCD((byte)TimeTo.Minutes);

            return bytes;
        }

        static public Int32 GetScheduleTimeSize { get => 4; }
    }
}
