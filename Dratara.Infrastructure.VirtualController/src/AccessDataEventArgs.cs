/*
 * Wraps one AccessData record as event arguments and formats its point, credential, grant and
 * unknown-credential values as text.
 */
using System;

namespace Dratara.Infrastructure.VirtualController.Elevator.CallInterface
{
    public class AccessDataEventArgs : EventArgs
    {
        public AccessData Data { get; }

        public AccessDataEventArgs(AccessData data)
        {
            // Stored as given; ToString reads its four values afresh on each call.
            Data = data;
        }

        public override string ToString()
        {
            return $"PointID: {Data.PointID}. CredentialID: {Data.CredentialID}. Granted: {Data.Granted}. Unknown credential: {Data.UnknownCredential}";
        }
    }
}
