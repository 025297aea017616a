/*
 * Defines an internal, serializable exception for schedule code that carries only a message and an
 * optional inner exception, using the standard constructor set.
 */
using System;
using System.Runtime.Serialization;

namespace Dratara.Infrastructure.Device.RVOS.Objects.Schedule;

[Serializable]
internal class RVOSScheduleException : Exception
{
    public RVOSScheduleException()
    {
        
    }

    public RVOSScheduleException(string message) : base(message)
    {
        
    }

    public RVOSScheduleException(string message, Exception innerException) : base(message, innerException)
    {
        
    }

    /// <summary>
    /// This deserialization constructor leaves all restoring to the base class, because the class
    /// declares no fields.
    /// </summary>
    protected RVOSScheduleException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        
    }
}
