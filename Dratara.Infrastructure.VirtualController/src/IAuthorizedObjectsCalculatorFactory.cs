/*
 * Creates an authorized-objects calculator from a data context and a function code.
 */
using Dratara.Domain.Common;
using Dratara.Racs.Infrastructure.Data.EF.CodeFirst;

namespace Dratara.Infrastructure.VirtualController.Elevator.CallInterface
{
    public interface IAuthorizedObjectsCalculatorFactory
    {
        IAuthorizedObjectsCalculator Create(IRacsDataContext context, FunctionCode functionCode);
    }
}
