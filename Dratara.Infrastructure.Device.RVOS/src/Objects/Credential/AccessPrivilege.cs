/*
 * Converts one access privilege to and from a fixed 4-byte form: six flag bits in byte 0, a 16-bit
 * little-endian id in bytes 1 and 2, and a schedule number in byte 3. On read, each flag property
 * is an enum set to 1 or 0 from its bit. On write, a flag's bit is set only when the property
 * equals the one enum member that Serialize checks.
 */
using System;

namespace Dratara.Infrastructure.Device.RVOS.Objects.Credential

{
    [Serializable()]
    public class AccessPrivilege
    {   
        public AccessPrivilege(byte[] bytes)
        {
            Deserialize(bytes);
        }

        public AccessPrivilege()
        {
        }

        public AccessMatchingPrivileges AccessMatching { get; set; }

        public ToggleFunctionPrivileges ToggleFunction { get; set; }

        public UnlockTime UnlockTime { get; set; }

        public OfficeCardPrivileges OfficeCard { get; set; }

        public BlockingCardPrivileges BlockingCard { get; set; }

        public FastBlockingPrivileges FastBlocking { get; set; }

        public UInt16 Id { get; set; }

        public byte ScheduleNumber { get; set; }

        private void Deserialize(byte[] bytes)
        {
            // Bits 6 and 7 of byte 0 are ignored. The array must hold at least 4 bytes, or the
            // indexing throws IndexOutOfRangeException.
            AccessMatching = (AccessMatchingPrivileges) ( (bytes[0] & 0x01) == 0x01 ? 1 : 0);
            ToggleFunction = (ToggleFunctionPrivileges) ( (bytes[0] & 0x02) == 0x02 ? 1 : 0);
            UnlockTime = (UnlockTime) ( (bytes[0] & 0x04) == 0x04 ? 1 : 0);
            OfficeCard = (OfficeCardPrivileges) ( (bytes[0] & 0x08) == 0x08 ? 1 : 0);
            BlockingCard = (BlockingCardPrivileges) ( (bytes[0] & 0x10) == 0x10 ? 1 : 0);
            FastBlocking = (FastBlockingPrivileges) ( (bytes[0] & 0x20) == 0x20 ? 1 : 0);

            // Id 0x1234 is stored as 0x34 then 0x12.
            Id = (ushort) ( bytes[1] | ( bytes[2]<<8 ));
            ScheduleNumber = bytes[3];
        }

        private byte[] Serialize()
        {
            byte[] bytes = new byte[4];

            // Only Serialize checks this range. Deserialize accepts any byte for ScheduleNumber,
            // so a value above 15 that was read in throws here when it is written back.
            if (ScheduleNumber > 15) throw new RVOSCredentialException("Schedule number is out of range (0..15)");

            bytes[0] |= (byte)(AccessMatching == AccessMatchingPrivileges.ACCESS_ACCORDING_TO_DOOR_ID ? 0x01 : 0);
            bytes[0] |= (byte)(ToggleFunction == ToggleFunctionPrivileges.TOGGLE_FUNCTION_ACTIVE ? 0x02 : 0);
            bytes[0] |= (byte)(UnlockTime == UnlockTime.UNLOCK_TIME_EXTENDED ? 0x04 : 0);
            bytes[0] |= (byte)(OfficeCard == OfficeCardPrivileges.OFFICE_CARD_ENABLED ? 0x08 : 0);
            bytes[0] |= (byte)(BlockingCard == BlockingCardPrivileges.BLOCKING_CARD_ENABLED ? 0x10 : 0);
            bytes[0] |= (byte)(FastBlocking == FastBlockingPrivileges.FAST_BLOCKING_ENABLED ? 0x20 : 0);

            bytes[1] = (byte) (Id & 0xFF);
            bytes[2] = (byte) ((Id >> 8 ) & 0xFF);
            bytes[3] = (byte) ScheduleNumber;

            return bytes;
        }

        public byte[] GetBytes()
        {
            return Serialize();
        }
    }
}
