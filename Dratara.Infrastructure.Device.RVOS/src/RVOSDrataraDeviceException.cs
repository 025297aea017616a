/*
 * Defines an internal, serializable exception that can carry an RVOSStatus and uses the status's
 * ToString text as the message.
 */
using System;
using System.Runtime.Serialization;
using Dratara.Infrastructure.Device.RVOS.Objects.Status;

namespace Dratara.Infrastructure.Device.RVOS;

[Serializable]
internal class RVOSDrataraDeviceException : Exception
{
    private static string HumanReadableStatus(RVOSStatus status)
    {
        return status.ToString();
    }
    
    public RVOSDrataraDeviceException()
    {
        
    }

    public RVOSDrataraDeviceException(string message) : base(message)
    {
        
    }

    /// <summary>
    /// Only this constructor sets Status, so every other constructor leaves it at its default
    /// value.
    /// </summary>
    public RVOSDrataraDeviceException(RVOSStatus status) : base(HumanReadableStatus(status))
    {
        Status = status;
    }

    public RVOSDrataraDeviceException(string message, Exception innerException) : base(message, innerException)
    {
        
    }

    /// <summary>
    /// Status is not read from SerializationInfo here, so a deserialized instance has the default
    /// Status.
    /// </summary>
    protected RVOSDrataraDeviceException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        
    }
    
    public RVOSStatus Status { get; }
}
