/*
 * Declares serialization, deserialization, decryption and plain or encrypted byte access for
 * device objects.
 */
namespace Dratara.Infrastructure.Device.RVOS.Objects
{
    public interface IRVOSObject
    {
        byte[] GetBytes { get; }
        byte[] GetEncryptedBytes { get; }
        void Serialize();
        void Deserialize();
        void Decrypt(byte[] bytes);
    }
}
