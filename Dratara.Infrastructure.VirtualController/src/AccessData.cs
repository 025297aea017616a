/*
 * Immutable record of one access event: the access point, the credential, whether access was
 * granted, and whether the credential was unknown; all four values are set once in the
 * constructor.
 */
namespace Dratara.Infrastructure.VirtualController.Elevator.CallInterface
{
    public class AccessData
    {
        public int PointID { get; }
        public int CredentialID { get; }
        public bool Granted { get; }
        public bool UnknownCredential { get; }

        public AccessData(int pointID, int credentialID, bool granted, bool unknownCredential)
        {
            PointID = pointID;
            CredentialID = credentialID;
            Granted = granted;
            UnknownCredential = unknownCredential;
        }
    }
}
