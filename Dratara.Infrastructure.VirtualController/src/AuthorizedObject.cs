namespace Dratara.Infrastructure.VirtualController.Elevator.CallInterface
{
    /// <summary>
    /// One granted object paired with the parameter value it is granted with.
    /// </summary>
    public class AuthorizedObject
    {
        private readonly int _objectId;
        private readonly int _parameterParameterValue;

        public AuthorizedObject(int objectId, int parameterParameterValue)
        {
            _objectId = objectId;
            _parameterParameterValue = parameterParameterValue;
        }

        public int ObjectId => _objectId;

        public int ParameterValue => _parameterParameterValue;
    }
}
