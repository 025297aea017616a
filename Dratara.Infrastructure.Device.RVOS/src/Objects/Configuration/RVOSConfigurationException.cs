/*
 * Internal exception type that adds no state; every constructor simply passes its arguments to
 * System.Exception.
 */
using System;

namespace Dratara.Infrastructure.Device.RVOS.Objects.Configuration
{
    [Serializable]
    class RVOSConfigurationException : Exception
    {
        public RVOSConfigurationException()
        {
        }

        public RVOSConfigurationException(string message) : base(message)
        {
        }

        public RVOSConfigurationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Called by runtime serialization to rebuild the exception from SerializationInfo,
        /// restoring the message and inner exception.
        /// </summary>
        protected RVOSConfigurationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
