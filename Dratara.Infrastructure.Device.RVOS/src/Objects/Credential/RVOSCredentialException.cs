/*
 * Internal exception type with the same shape as RVOSConfigurationException: no extra fields, and
 * each constructor hands its arguments unchanged to System.Exception.
 */
using System;

namespace Dratara.Infrastructure.Device.RVOS.Objects.Credential
{
    [Serializable]
    class RVOSCredentialException : Exception
    {
        public RVOSCredentialException()
        {
        }

        public RVOSCredentialException(string message) : base(message)
        {
        }

        public RVOSCredentialException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor paired with [Serializable]; the base restores the message,
        /// inner exception and stack data.
        /// </summary>
        protected RVOSCredentialException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
