/*
 * Turns a last-login byte table into RVOSApiLastLogin entries, one byte per user. The bytes come
 * either directly through the constructor or from the base class's DecryptData. Each Deserialize
 * call replaces Table with a fresh list.
 */
using Dratara.Infrastructure.Device.RVOS.Objects;
using System.Collections.Generic;
using System.IO;

namespace Dratara.Infrastructure.Device.RVOS {
    public class RVOSApiLastLoginTable : RVOSObject
    {
        public IList<RVOSApiLastLogin> Table;

        /// <summary>
        /// Table stays null until Decrypt is called.
        /// </summary>
        public RVOSApiLastLoginTable() { }

        public RVOSApiLastLoginTable(byte[] bytes)
        {
            this.PlainData = bytes;
            // Deserialize reads PlainData, so it must be assigned first.
            Deserialize();
        }
        public void Decrypt(byte[] bytes)
        {
            // Deserialize then parses whatever PlainData holds after decryption.
            base.DecryptData(bytes);
            Deserialize();
        }

        private void Deserialize()
        {
            this.Table = new List<RVOSApiLastLogin>();
            uint i = 0;
            using (MemoryStream stream = new MemoryStream(this.PlainData))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    while (reader.BaseStream.Length > reader.BaseStream.Position)
                    {
                        byte b = reader.ReadByte();

                        // The user id is the byte's offset, so the byte at offset 5 becomes uid 5.
                        // An empty array yields an empty list.
                        RVOSApiLastLogin ll = new RVOSApiLastLogin(i, b); i++;
                        this.Table.Add(ll);
                    }
                }
            }
        }
    }
}
