/*
 * Immutable pair of an object ID and a parameter value, fixed in the constructor and exposed
 * through read-only properties.
 */
namespace Dratara.Infrastructure.VirtualController.Elevator.CallInterface
{
    public class AuthorizedObject
    {
        private readonly int _objectId;
        private readonly int _parameterValue;

        public AuthorizedObject(int objectId, int parameterValue)
        {
            _objectId = objectId;
            _parameterValue = parameterValue;
        }

        public int ObjectId => _objectId;

        public int ParameterValue => _parameterValue;
    }
}
