/*
 * Defines an internal, serializable exception that carries only a message and an optional inner
 * exception, using the standard four constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Dratara.Infrastructure.Device.RVOS.Objects;

[Serializable]
internal class RVOSFileException : Exception
{
    public RVOSFileException()
    {
        
    }

    public RVOSFileException(string message) : base(message)
    {
        
    }

    public RVOSFileException(string message, Exception innerException) : base(message, innerException)
    {
        
    }

    /// <summary>
    /// This deserialization constructor lets the base class restore the message and inner
    /// exception, because the class adds no state of its own.
    /// </summary>
    protected RVOSFileException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        
    }
}
