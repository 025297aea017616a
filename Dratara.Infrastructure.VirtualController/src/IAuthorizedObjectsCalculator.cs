using System.Collections.Generic;
using Dratara.Domain.Common;

namespace Dratara.Infrastructure.VirtualController.Elevator.CallInterface
{
    /// <summary>
    /// Works out what a credential is granted at a logging place for one function code.
    /// </summary>
    public interface IAuthorizedObjectsCalculator
    {
        /// <summary>
        /// Получить список разрешенных объектов (и ответственных параметров) для данного пользователя
        /// </summary>
        IList<AuthorizedObject> GetAuthorizedObjects(FunctionCode functionCode, int credentialId, int loggingPlaceId);
    }
}
