/*
 * Represents one day entry of a schedule: a weekday bit byte followed by four 4-byte time-period
 * slots, 17 bytes in all. Deserialize rebuilds WeekDays and TimePeriods from such a block, and
 * Serialize writes them back into the private buffer that GetBytes returns. isValid checks the
 * periods against each other. Empty slots are written as 0xFF bytes and are dropped again when
 * read.
 */
using Dratara.Infrastructure.Device.RVOS.Utils;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Dratara.Infrastructure.Device.RVOS.Objects.Schedule
{
    public class RVOSScheduleEntry
    {
        private const int MAX_NUMBER_OF_DAY_PERIODS = 4;
        private const int MAX_NUMBER_OF_TIME_PERIODS_PER_DAY = 4;

        public ScheduleWeekDays WeekDays { get; set; }
        public IList<ScheduleTimePeriod> TimePeriods { get; set; }
        private byte[] _bytes;

       public RVOSScheduleEntry()
        {
        }

        public RVOSScheduleEntry(byte[] bytes)
        {
            _bytes = bytes;
            Deserialize(bytes);
        }

        /// <summary>
        /// Fails when any period is invalid or lies entirely within another period of the entry. So
        /// 09:00–10:00 inside 08:00–12:00 fails, while 08:00–10:00 and 09:00–11:00 overlap only
        /// partly and pass.
        /// </summary>
        public bool isValid()
        {
            foreach (ScheduleTimePeriod per in TimePeriods)
            {
                if (!per.IsValid())
                {
                    return false;
                }
                foreach (ScheduleTimePeriod per2 in TimePeriods)
                {
                    // The comparison is by reference, so only the period itself is skipped. A
                    // distinct period with equal bounds counts as containing it.
                    if(per == per2)
                    {
                        continue;
                    }
                    if(per.TimeFrom >= per2.TimeFrom && per.TimeTo <= per2.TimeTo)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        public void Serialize()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write(WeekDays.GetByte());
                    foreach(ScheduleTimePeriod p in TimePeriods)
                    {
                        bw.Write(p.GetBytes());
                    }
                    // Missing slots are filled with 0xFF so the block keeps four periods. With
                    // more than four periods no fill is written, and the block grows past
                    // DayScheduleSize.
                    for (int i = 0;i < MaximumNumberOfTimerPeriodsPerDay - TimePeriods.Count; i++)
                    {
                        bw.Write(GetTimePeriodEmptyBytes);
                    }
                }

                _bytes = ms.ToArray();
            }
        }

        public void Deserialize(byte[] bytes)
        {
            TimePeriods = new List<ScheduleTimePeriod>();
            using(MemoryStream ms = new MemoryStream(bytes))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    // A weekday byte with bit 7 set throws RVOSScheduleException out of
                    // Deserialize; this is how RVOSSchedule skips 0xFF fill blocks.
                    WeekDays = new ScheduleWeekDays(br.ReadByte());

                    for (int i = 0; i < MAX_NUMBER_OF_TIME_PERIODS_PER_DAY; i++)
                    {
                        try
                        {
                            // ReadBytes advances four bytes even when the period is rejected, so
                            // later slots stay aligned. A 0xFF slot decodes to hour 165 and is
                            // dropped.
                            TimePeriods.Add(new ScheduleTimePeriod(br.ReadBytes(ScheduleTimePeriod.GetScheduleTimeSize)));
                        }
                        catch (RVOSScheduleException)
                        {
                            // No more schedules, no more exceptions 
                        }
                    }
                }
            }
        }

        public static int MaximumNumberOfDayPeriods { get => MAX_NUMBER_OF_DAY_PERIODS; }
        public static int MaximumNumberOfTimerPeriodsPerDay { get => MAX_NUMBER_OF_TIME_PERIODS_PER_DAY; }
        public static int DayScheduleSize { get => ScheduleWeekDays.GetScheduleWeekDaysSize + (ScheduleTimePeriod.GetScheduleTimeSize * MAX_NUMBER_OF_TIME_PERIODS_PER_DAY); }
        public static int ScheduleSize { get => MAX_NUMBER_OF_DAY_PERIODS * DayScheduleSize; }
        public byte[] GetBytes { get { Serialize(); return _bytes; } }

        public static byte[] GetScheduleEntryEmptyBytes
        {
            get
            {
                return Enumerable.Repeat((byte)0xff, RVOSScheduleEntry.DayScheduleSize).ToArray();
            }
        }
        public static byte[] GetTimePeriodEmptyBytes
        {
            get
            {
                return Enumerable.Repeat((byte)0xff, ScheduleTimePeriod.GetScheduleTimeSize).ToArray();
            }
        }
    }
}
