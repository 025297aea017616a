using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using Dratara.Infrastructure.Device.RVOS.Communication.EventObserver.Listener;
using Dratara.Infrastructure.Device.RVOS.Objects.Blacklist;
using Dratara.Infrastructure.Device.RVOS.Objects.Credential;
using Dratara.Infrastructure.Device.RVOS.Objects.DeviceParameters;
using Dratara.Infrastructure.Device.RVOS.Objects.Schedule;
using Xunit;

namespace Dratara.Infrastructure.Device.RVOS.Tests
{
    /// <summary>
    /// The class fixture shares one device across all tests here, so each test uses its own file
    /// indexes and card ids and writes whole lists it then reads back.
    /// </summary>
    public class DeviceJobsTests : IClassFixture<DeviceFixture>
    {
        private readonly DeviceFixture _fixture;

        public DeviceJobsTests(DeviceFixture fixture) { _fixture = fixture; }

        [Fact]
        public void ConnectsAuthenticatesAndReadsStatusAndVersion()
        {
            using var device = _fixture.Connect();
            Assert.Equal(RVOSDevice.Device.FirmwareVersion, device.GetVersion());
            Assert.Equal("SUCCESS", JsonDocument.Parse(device.GetStatus()).RootElement.GetProperty("stat").GetString());
        }

        [Fact]
        public void WrongKeyFailsAuthenticationAndCommandsAreRefused()
        {
            // Authentication is left to the test, since Connect would assert that it succeeds.
            using var device = _fixture.Connect(Enumerable.Repeat((byte)1, 16).ToArray(), authenticate: false);
            Assert.False(device.Authenticate());
            // Without a successful handshake the device refuses reads, API opcodes and firmware
            // uploads alike.
            Assert.ThrowsAny<Exception>(() => device.GetVersion());
            Assert.ThrowsAny<Exception>(() => device.SetLocalAttendanceZonePresenceCount(3));
            Assert.ThrowsAny<Exception>(() => device.SendFirmware(new byte[] { 1, 2, 3 }));
        }

        /// <summary>
        /// File.Index is the slot the credential is stored, read and removed by; Id is the card id,
        /// so GetCredential takes 40 while GetUserIdentifierByCredentialId takes 4040.
        /// </summary>
        private static RVOSCredential Credential(uint index, uint cardId, string description) => new RVOSCredential
        {
            Id = cardId,
            PinCode = "1234",
            ValidFrom = new DateTime(2020, 1, 1, 8, 0, 0),
            ValidTo = new DateTime(2099, 12, 31, 23, 59, 0),
            Description = description,
            AccessPrivileges = new List<AccessPrivilege> { new AccessPrivilege { Id = 3, ScheduleNumber = 1, UnlockTime = UnlockTime.UNLOCK_TIME_EXTENDED } },
            File = { Index = index }
        };

        private static RVOSSchedule Schedule() => new RVOSSchedule
        {
            Entries = new List<RVOSScheduleEntry>
            {
                new RVOSScheduleEntry
                {
                    WeekDays = new ScheduleWeekDays { Monday = true, Friday = true },
                    TimePeriods = new List<ScheduleTimePeriod> { new ScheduleTimePeriod { TimeFrom = new TimeSpan(7, 30, 0), TimeTo = new TimeSpan(16, 0, 0) } }
                }
            }
        };

        private static RVOSBlacklist Blacklist(uint cardId) => new RVOSBlacklist
        {
            Entries = new List<RVOSBlacklistEntry> { new RVOSBlacklistEntry { Id = cardId, ExpiryTime = new DateTime(2099, 1, 2, 3, 4, 0) } }
        };

        private static RVOSDeviceParameters Parameters(string value) => new RVOSDeviceParameters { Parameters = new List<Parameter> { new Parameter("DOOR_TIME=" + value) } };

        [Fact]
        public void ConfigurationIsWrittenAndReadBack()
        {
            using var device = _fixture.Connect();
            var configuration = new Objects.Configuration.RVOSConfiguration
            {
                Credentials = new List<RVOSCredential> { Credential(1, 1001, "Alice"), Credential(2, 1002, "Bob") },
                Schedules = new List<RVOSSchedule> { Schedule() },
                Blacklist = Blacklist(666),
                Parameters = Parameters("5")
            };
            // The schedule is written to slot 1.
            configuration.Schedules[0].Index = 1;
            Assert.True(device.SetConfiguration(configuration));

            var read = device.GetConfiguration();
            Assert.Equal(new[] { "Alice", "Bob" }, read.Credentials.Select(c => c.Description));
            Assert.Equal(new uint[] { 1, 2 }, read.Credentials.Select(c => c.File.Index));
            Assert.Equal(UnlockTime.UNLOCK_TIME_EXTENDED, read.Credentials[0].AccessPrivileges[0].UnlockTime);
            Assert.Equal(new TimeSpan(7, 30, 0), read.Schedules.Single().Entries[0].TimePeriods[0].TimeFrom);
            Assert.Equal(666u, read.Blacklist.Entries.Single().Id);
            Assert.Equal("5", read.Parameters.Parameters.Single(p => p.Key == "DOOR_TIME").Value);
        }

        [Fact]
        public void CredentialsAreSetReadAndRemoved()
        {
            using var device = _fixture.Connect();
            Assert.True(device.SetCredential(Credential(40, 4040, "Carol")));

            var read = device.GetCredential(40);
            Assert.Equal((4040u, "1234", "Carol", new DateTime(2099, 12, 31, 23, 59, 0)), (read.Id, read.PinCode, read.Description, read.ValidTo));
            Assert.Equal(40u, device.GetUserIdentifierByCredentialId(4040));

            Assert.True(device.RemoveCredential(40));
            Assert.Null(device.GetCredential(40));
            // After removal the card id no longer resolves and removing the same slot again
            // throws.
            Assert.Throws<RVOSDrataraDeviceException>(() => device.GetUserIdentifierByCredentialId(4040));
            Assert.Throws<RVOSDrataraDeviceException>(() => device.RemoveCredential(40));
        }

        [Fact]
        public void BlacklistSchedulesAndParametersAreKept()
        {
            using var device = _fixture.Connect();
            Assert.True(device.SetBlacklist(Blacklist(777)));
            Assert.Equal((777u, new DateTime(2099, 1, 2, 3, 4, 0)), (device.GetBlacklist().Entries.Single().Id, device.GetBlacklist().Entries.Single().ExpiryTime));

            Assert.True(device.SetSchedules(new List<RVOSSchedule> { Schedule(), Schedule() }));
            var schedules = device.GetSchedules();
            // Only two schedules come back, numbered 1 and 2 in list order, so setting schedules
            // replaces any earlier ones, including those of ConfigurationIsWrittenAndReadBack.
            Assert.Equal(new uint[] { 1, 2 }, schedules.Select(s => s.File.Index));
            Assert.True(schedules[1].Entries[0].WeekDays.Friday);

            Assert.True(device.SetParameters(Parameters("9")));
            // Single() holds only if setting parameters replaces the whole list.
            Assert.Equal("9", device.GetParameters().Parameters.Single().Value);
        }

        [Fact]
        public void BusSearchFindsTheModules()
        {
            using var device = _fixture.Connect();
            Assert.True(device.SearchBusDevices());
            var module = device.GetBusDevices().Devices.Single();
            Assert.Equal(("READER", 7u, "2.1"), (module.Name, module.Identifier, module.FirmwareVersion));
        }

        [Fact]
        public void DeviceCommandsTimeAndFirmware()
        {
            using var device = _fixture.Connect();
            Assert.True(device.Break());
            Assert.True(device.Switch());
            Assert.True(device.Restart());

            var time = new DateTime(2030, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            Assert.True(device.SetTime(time));
            Assert.InRange((_fixture.Host.Device.Clock - time).TotalSeconds, 0, 30);

            var firmware = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
            Assert.True(device.SendFirmware(firmware));
            Assert.Equal(firmware, _fixture.Host.Device.Firmware);
        }

        [Fact]
        public void ApiOpcodesActOnTheDeviceState()
        {
            using var device = _fixture.Connect();
            device.SetCredential(Credential(5, 5005, "Dan"));

            Assert.True(device.SetLocalAttendanceZonePresenceCount(12));
            Assert.Equal(12u, device.GetLocalAttendanceZonePresenceCount());
            // User 5 (card 5005) entering at door 2 adds one to the presence count: 12 becomes 13.
            Assert.True(_fixture.Host.Device.PresentCredential(5005, 2, entering: true));
            Assert.Equal(13u, device.GetLocalAttendanceZonePresenceCount());
            // A second entry without leaving is refused by anti-passback until user 5's table is
            // cleared.
            Assert.False(_fixture.Host.Device.PresentCredential(5005, 2, entering: true));
            Assert.True(device.ClearUserAntiPassbackTable(5));
            Assert.True(_fixture.Host.Device.PresentCredential(5005, 2, entering: true));
            // No user is stored at index 999.
            Assert.Throws<RVOSDrataraDeviceException>(() => device.ClearUserAntiPassbackTable(999));

            var login = device.GetUserLastLoginDetails(5);
            // The last login is the granted entry at door 2 through the IN terminal.
            Assert.Equal((2u, true, RVOSApiLastLoginTerminal.IN), (login.AccessDoorNumber, login.IsAccessGranted, login.Terminal));
            Assert.Equal((2u, RVOSApiLastLoginTerminal.IN), (device.GetLastLoginTable()[5].AccessDoorNumber, device.GetLastLoginTable()[5].Terminal));

            Assert.False(device.IsAccessDoorArmed(3));
            Assert.True(device.EnterAccessDoorToBlockingMode(3));
            // Blocking mode arms the door and the alarm zone, and an exit at that door is then
            // refused.
            Assert.True(device.IsAccessDoorArmed(3) && device.IsAlarmZoneArmed());
            Assert.False(_fixture.Host.Device.PresentCredential(5005, 3, entering: false));
            Assert.True(device.LeaveAccessDoorFromBlockingMode(3));
            Assert.False(device.IsAccessDoorArmed(3));

            Assert.True(device.EnterAccessDoorToOfficeMode(1));
            // Office mode at door 1 occupies interlock 1 only.
            Assert.True(device.IsInterlockOccupied(1));
            Assert.False(device.IsInterlockOccupied(2));
            Assert.True(device.LeaveAccessDoorFromOfficeMode(1));
            Assert.False(device.IsInterlockOccupied(1));
            Assert.True(device.SetVirtualInput(1, 5) && device.ClearVirtualInput(1, 5));
            Assert.False(device.IsInFailureMode());
        }

        [Fact]
        public void EventLogRangesAreReadAndBadRangesRefused()
        {
            using var device = _fixture.Connect();
            // Cards 900000 to 900039 have no credential, so each of these 40 presentations at
            // doors 0 to 39 logs an access-denied event.
            for (uint door = 0; door < 40; door++)
                _fixture.Host.Device.PresentCredential(900000 + door, door, true);
            // "events" is the number of log entries, so head is the index of the newest one.
            var head = (uint)JsonDocument.Parse(device.GetStatus()).RootElement.GetProperty("events").GetInt32() - 1;

            // The range is inclusive: head-35 to head is 36 entries, the last 36 of the 40 added,
            // i.e. doors 4 to 39.
            var entries = device.GetEventLogEntries(head - 35, head);
            Assert.Equal(36, entries.Count);
            Assert.Equal(Enumerable.Range(4, 36).Select(d => 900000u + (uint)d), entries.Select(e => e.CredentialId));
            Assert.All(entries, e => Assert.Equal(Communication.Objects.EventLog.RVOSEventLogEntry.RVOSEventLogEventId.EVN_ACCESS_DENIED, e.EventId));

            // A start after the end is refused, and so is an end past the newest entry.
            Assert.Throws<RVOSDrataraDeviceException>(() => device.GetEventLogEntries(5, 4));
            Assert.Throws<RVOSDrataraDeviceException>(() => device.GetEventLogEntries(0, head + 1));
        }

        [Fact]
        public void ListenerIsNotifiedWhenTheLogGrows()
        {
            var listener = new RVOSListener();
            var second = new RVOSListener();
            var received = new List<EventNotificationMessage>();
            // Both listeners add to the one list, possibly from their own threads, so access is
            // locked.
            EventHandler<EventNotificationMessage> record = (s, m) => { lock (received) received.Add(m); };
            listener.MessageReceived += record;
            second.MessageReceived += record;
            listener.StartListening(_fixture.Settings.NotifyPort);
            // Listeners share the port.
            second.StartListening(_fixture.Settings.NotifyPort);
            try
            {
                // Gives both listeners time to bind; a notification sent before that would not be
                // received.
                Thread.Sleep(200);
                _fixture.Host.Device.PresentCredential(123456, 1, true);
                // Waits up to 50 × 100 ms = 5 s for the first notification.
                for (var i = 0; i < 50 && received.Count == 0; i++) Thread.Sleep(100);
                lock (received)
                {
                    Assert.NotEmpty(received);
                    Assert.Equal((1024, 32), (received[0].MaxEvents, received[0].EventEntriesPerFile));
                }
            }
            finally
            {
                listener.Dispose();
                second.Dispose();
            }
        }
    }
}
