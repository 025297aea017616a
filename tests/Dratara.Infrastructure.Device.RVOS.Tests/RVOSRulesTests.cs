/*
 * Exercises the RVOS device layer against values worked out inside the tests. It covers the
 * challenge-response handshake and the MAC prefix it puts on command paths, the path and direction
 * each command frame gets, and the Modbus CRC. It also covers the OSS file header written on
 * encryption and read back by the response parser. Last come the decoding of event records,
 * subfile headers, blacklists, access privileges and credential PINs. Handshake plays the device,
 * so later tests get an authenticated RVOSAuthentication without hardware, and every cipher step
 * shares the one 16-byte Key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Dratara.Infrastructure.Device.RVOS.Communication.Objects.EventLog;
using Dratara.Infrastructure.Device.RVOS.Frame;
using Dratara.Infrastructure.Device.RVOS.Frame.Command;
using Dratara.Infrastructure.Device.RVOS.Frame.Command.Enumerations;
using Dratara.Infrastructure.Device.RVOS.Frame.Response;
using Dratara.Infrastructure.Device.RVOS.Frame.Response.Frame;
using Dratara.Infrastructure.Device.RVOS.Objects;
using Dratara.Infrastructure.Device.RVOS.Objects.Blacklist;
using Dratara.Infrastructure.Device.RVOS.Objects.Credential;
using Dratara.Infrastructure.Device.RVOS.Utils;
using Xunit;

namespace Dratara.Infrastructure.Device.RVOS.Tests
{
    public class RVOSRulesTests
    {
        /// <summary>
        /// AES-128 key of bytes 1 to 16, held by both the client under test and the simulated
        /// device.
        /// </summary>
        private static readonly byte[] Key = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();

        private static string Hex(byte[] bytes) => Convert.ToHexString(bytes).ToLowerInvariant();

        /// <summary>
        /// Raw AES-CBC with a fixed zero IV and no padding, so the input length must be a multiple
        /// of 16.
        /// </summary>
        private static byte[] Aes(byte[] data, bool encrypt)
        {
            using var aes = System.Security.Cryptography.Aes.Create();
            aes.Key = Key;
            return encrypt ? aes.EncryptCbc(data, new byte[16], PaddingMode.None) : aes.DecryptCbc(data, new byte[16], PaddingMode.None);
        }

        /// <summary>Plays the device side of the handshake; returns the authenticated client side.</summary>
        private static RVOSAuthentication Handshake(bool rightKey)
        {
            var auth = new RVOSAuthentication(Key);
            var rndS1 = RandomNumberGenerator.GetBytes(16);
            // The client's external authentication value decrypts to two blocks, and the second
            // must echo the device challenge rndS1.
            var ext = Aes(Convert.FromHexString(auth.GetExternalAuthenticationValue(Hex(rndS1))), false);
            Assert.Equal(rndS1, ext.Skip(16).ToArray());
            // The client's own challenge, which the device sends back encrypted behind 16 random
            // bytes.
            var rndK2 = Convert.FromHexString(auth.GetInternalAuthenticationValue());
            var answer = Aes(RandomNumberGenerator.GetBytes(16).Concat(rndK2).ToArray(), true);
            // Flipping byte 20 alters the second ciphertext block, so it no longer decrypts to
            // rndK2 and verification has to fail.
            if (!rightKey) answer[20] ^= 0xff;
            Assert.Equal(rightKey, auth.VerifyInternalAuthentication(Hex(answer)));
            return auth;
        }

        [Fact]
        public void CommandPathsFollowTheCommandAndParameter()
        {
            // A fresh, unauthenticated instance, so paths carry no MAC prefix. A user read writes
            // its number in decimal (42), getuid writes hexadecimal (255 becomes ff), and a string
            // parameter is appended as given.
            var auth = new RVOSAuthentication(Key);
            Assert.Equal("/cmd/status", new RVOSCommandFrame(auth, RVOSCommand.GET_STATUS).Path);
            Assert.Equal("/read/user/42", new RVOSCommandFrame(auth, RVOSCommand.PREPARE_CREDENTIAL, 42u).Path);
            Assert.Equal("/cmd/getuid/ff", new RVOSCommandFrame(auth, RVOSCommand.GET_USER_IDENTIFIER, 255u).Path);
            Assert.Equal("/write/time/1700000000", new RVOSCommandFrame(auth, RVOSCommand.SET_TIME, "1700000000").Path);

            // Configuration decomposition reads data back (RETRIEVE) over /write/config and asks
            // for progress display.
            var decompose = new RVOSCommandFrame(auth, RVOSCommand.DECOMPOSE_CONFIGURATION);
            Assert.Equal(("/write/config", RVOSCommandDirection.RETRIEVE, true), (decompose.Path, decompose.CommandDirection, decompose.ShowProgress));
            var payload = new byte[] { 1, 2 };
            var store = new RVOSCommandFrame(auth, RVOSCommand.SET_CONFIGURATION, payload);
            Assert.Equal(("/write/config/data", RVOSCommandDirection.STORE), (store.Path, store.CommandDirection));
            // The frame keeps the payload by reference rather than copying it.
            Assert.Same(payload, store.Payload);
            // The id-plus-payload overload puts the id into the path and stores the payload.
            var credential = new RVOSCommandFrame(auth, RVOSCommand.SET_CREDENTIAL, 7u, payload);
            Assert.Equal(("/write/user/7", RVOSCommandDirection.STORE), (credential.Path, credential.CommandDirection));
        }

        [Fact]
        public void AuthenticatedPathsCarryTheirMacPrefix()
        {
            var auth = Handshake(rightKey: true);
            var path = new RVOSCommandFrame(auth, RVOSCommand.GET_VERSION).Path;
            // After a successful handshake a path is the first 16 lowercase hex characters of the
            // MAC of the plain path, then that path: 16 + 13 = 29 characters for /read/version.
            Assert.Equal(16 + "/read/version".Length, path.Length);
            Assert.EndsWith("/read/version", path);
            Assert.Equal(auth.GetMacOfString("/read/version").Substring(0, 16), path.Substring(0, 16));
            Assert.Matches("^[0-9a-f]{16}", path);
            // The MAC depends on the path, so each command gets its own prefix.
            Assert.NotEqual(auth.GetMacOfString("/cmd/status"), auth.GetMacOfString("/read/version"));
        }

        [Fact]
        public void HandshakeFailsWithAnotherKey()
        {
            var auth = Handshake(rightKey: false);
            // A failed verification leaves the instance unauthenticated, and paths go out without
            // a prefix.
            Assert.False(auth.IsAutheticated);
            Assert.Equal("/read/version", new RVOSCommandFrame(auth, RVOSCommand.GET_VERSION).Path);
        }

        [Fact]
        public void ModbusCrcContinuesAcrossBuffers()
        {
            var data = Encoding.ASCII.GetBytes("123456789");
            // Fixes the checksum of the nine ASCII digits.
            Assert.Equal(0x29B1, ModbusCRC16.Calculate(data));
            // Passing an earlier CRC as the first argument continues it over more data, so 4 bytes
            // then 5 give the same value as all 9 at once.
            Assert.Equal(ModbusCRC16.Calculate(data), ModbusCRC16.Calculate(ModbusCRC16.Calculate(data.Take(4).ToArray()), data.Skip(4).ToArray()));
            // The integer argument limits how many bytes from the buffer's start are read.
            Assert.Equal(ModbusCRC16.Calculate(data.Take(4).ToArray()), ModbusCRC16.Calculate(data, 4));
        }

        [Fact]
        public void OssFileHeaderHoldsChecksumsAndIsReadBack()
        {
            var iv = Enumerable.Range(100, 16).Select(i => (byte)i).ToArray();
            var plain = Encoding.ASCII.GetBytes("twenty bytes of it!!");
            // Twenty plain bytes are padded with 12 zeros to two AES blocks, and the 3 is written
            // into the header.
            var file = new RVOSObject { Key = Key, IV = iv, PlainData = plain }.EncryptAndAddFileHeader(3);

            // A 16-byte header and the 16-byte IV make the first 32 bytes; the ciphertext fills
            // the other 32.
            Assert.Equal(32 + 32, file.Length);
            Assert.Equal("OSS", Encoding.ASCII.GetString(file, 0, 3));
            // Bytes 0-2 hold the OSS tag, byte 3 a checksum and bytes 4-5 a CRC. Bytes 6-10 read
            // 0,1,3,0,0 with the 3 passed above, and byte 12 holds the current month in BCD.
            Assert.Equal(new byte[] { 0, 1, 3, 0, 0 }, file.Skip(6).Take(5).ToArray());
            Assert.Equal(RVOSUtils.DecimalToBCD((byte)DateTime.Now.Month), file[12]);
            // Byte 3 is the sum of header bytes 4 to 15 modulo 256, so it also covers the CRC.
            Assert.Equal(file.Skip(4).Take(12).Sum(b => b) % 256, file[3]);
            // The CRC spans the IV and the ciphertext and is read in BitConverter's machine byte
            // order.
            Assert.Equal(ModbusCRC16.Calculate(file.Skip(16).ToArray()), BitConverter.ToUInt16(file, 4));
            Assert.Equal(iv, file.Skip(16).Take(16).ToArray());
            Assert.Equal(plain.Concat(new byte[12]).ToArray(), DecryptWith(iv, file.Skip(32).ToArray()));

            // Parsing the same bytes as a response recovers the IV, the ciphertext and a creation
            // date within two minutes of now.
            var frame = new RVOSResponseFrame();
            frame.Parse(file);
            var response = new BinaryRVOSResponse(frame);
            Assert.True(response.IsValid());
            Assert.Equal(iv, response.IV);
            Assert.Equal(file.Skip(32).ToArray(), response.Response);
            Assert.InRange((DateTime.Now - response.FileCreationDate).TotalMinutes, 0, 2);
        }

        [Fact]
        public void EventRecordsAndSubfileHeadersAreDecoded()
        {
            // A 16-byte event record with the event id at byte 6, its info at byte 7 and the
            // source data at byte 10.
            byte[] Record(byte eventId, byte info, byte sourceData) => new byte[] { 0, 0, 0, 0, 1, 0, eventId, info, 0, 0, sourceData, 0, 0, 0, 0, 0 };
            var entry = new RVOSEventLogEntry(Record(0x05, 0x06, 0x23));
            // Source data 0x23 yields the long-press source and index 3.
            Assert.Equal((RVOSEventLogEntry.RVOSEventLogEventSourceType.FUNCTION_KEY_LONG_PRESS, 3), (entry.SourceType, entry.SourceIndex));
            Assert.Equal(RVOSEventLogEntry.RVOSEventLogInternalError.INTERR_CARD_UPDATE_WRONG_TYPE, entry.InternalError);
            // The info byte selects the internal error: under the same event, 0x07 gives another
            // error than 0x06.
            Assert.NotEqual(entry.InternalError, new RVOSEventLogEntry(Record(0x05, 0x07, 0)).InternalError);

            // A subfile header takes its index from byte 3.
            Assert.Equal(3u, new RVOSFile(new byte[] { (byte)'S', 0, 0, 0x03, 1, 0, 0, 0, 0xff }).Index);

            var written = new RVOSBlacklist { Key = Key, IV = new byte[16], Entries = new List<RVOSBlacklistEntry> { new RVOSBlacklistEntry { Id = 777, ExpiryTime = new DateTime(2099, 1, 2, 3, 4, 0) } } };
            var read = new RVOSBlacklist { Key = Key, IV = new byte[16] };
            // Decrypting twice into the same object still leaves one entry, so a second Decrypt
            // replaces the list rather than appending to it.
            read.Decrypt(written.GetEncryptedBytes);
            read.Decrypt(written.GetEncryptedBytes);
            Assert.Equal(777u, read.Entries.Single().Id);
        }

        private static byte[] DecryptWith(byte[] iv, byte[] data)
        {
            using var aes = System.Security.Cryptography.Aes.Create();
            aes.Key = Key;
            return aes.DecryptCbc(data, iv, PaddingMode.None);
        }

        [Fact]
        public void AccessPrivilegeFlagBitsIdAndSchedule()
        {
            // Byte 0 holds the flags, bytes 1-2 the id in little-endian order (0x34, 0x12 give
            // 0x1234), and byte 3 the schedule number.
            var privilege = new AccessPrivilege(new byte[] { 0x25, 0x34, 0x12, 0x05 });
            Assert.Equal(AccessMatchingPrivileges.ACCESS_ACCORDING_TO_DOOR_ID, privilege.AccessMatching);
            Assert.Equal(ToggleFunctionPrivileges.TOGGLE_FUNCTION_INACTIVE, privilege.ToggleFunction);
            Assert.Equal(UnlockTime.UNLOCK_TIME_EXTENDED, privilege.UnlockTime);
            Assert.Equal(OfficeCardPrivileges.OFFICE_CARD_DISABLED, privilege.OfficeCard);
            Assert.Equal(BlockingCardPrivileges.BLOCKING_CARD_DISABLED, privilege.BlockingCard);
            Assert.Equal(FastBlockingPrivileges.FAST_BLOCKING_ENABLED, privilege.FastBlocking);
            Assert.Equal(0x1234, privilege.Id);
            Assert.Equal(5, privilege.ScheduleNumber);

            // Only the low six bits of the flag byte survive a round trip, so 0xff comes back as
            // 0x3f.
            Assert.Equal(new byte[] { 0x3f, 0x34, 0x12, 0x05 }, new AccessPrivilege(new byte[] { 0xff, 0x34, 0x12, 0x05 }).GetBytes());
            // Schedule number 16 is accepted on assignment and rejected when GetBytes serializes
            // it.
            privilege.ScheduleNumber = 16;
            Assert.Throws<RVOSCredentialException>(() => privilege.GetBytes());
        }

        [Theory]
        [InlineData("98765")]
        [InlineData("77*")]
        public void CredentialPinOfOddLengthSurvivesSerializeAndDeserialize(string pin)
        {
            var credential = new RVOSCredential { Id = 1, PinCode = pin, ValidFrom = new DateTime(2025, 1, 1), ValidTo = new DateTime(2099, 1, 1), Description = "x", AccessPrivileges = new AccessPrivilege[0] };
            credential.Serialize();
            // Odd-length PINs, including one ending in *, come back unchanged after Serialize and
            // parsing the resulting File.
            Assert.Equal(pin, new RVOSCredential(credential.File).PinCode);

            // An 18-digit PIN makes Serialize throw.
            credential.PinCode = "123456789012345678";
            Assert.Throws<RVOSCredentialException>(() => credential.Serialize());
        }
    }
}
