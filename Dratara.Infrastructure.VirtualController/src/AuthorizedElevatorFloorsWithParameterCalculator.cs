/*
 * Builds every pairing of one virtual controller's floors with a fixed set of parameter values.
 * GetAllFloors loads the controller's floors that are not marked deleted, and GetAllObjects
 * reduces them to their IDs. GetAllAuthorizedObjectsWithParameters then crosses those IDs with
 * GetAllParameters. The result always holds two entries per floor.
 */
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Linq;
using Dratara.Racs.Domain.MainModule.Entities;
using Dratara.Racs.Infrastructure.Data.EF.CodeFirst;

namespace Dratara.Infrastructure.VirtualController.Elevator.CallInterface
{
    public class AuthorizedElevatorFloorsWithParameterCalculator : AbstractAuthorizedObjectsWithParameterCalculator
    {
        public AuthorizedElevatorFloorsWithParameterCalculator(IRacsDataContext context) : base(context)
        {
        }

        protected override IList<int> GetAllParameters()
        {
            // Only the values 0 and 1 are produced, so each floor yields exactly two pairs.
            return new List<int> { 0,1 };
        }

        protected override IList<int> GetAllObjects(int virtualControllerId)
        {
            return GetAllFloors(virtualControllerId).Select(floor => floor.ID).ToList();
        }

        private IList<Floor> GetAllFloors(int virtualControllerId)
        {
            // The cast throws InvalidCastException if Floors is not a DbQuery<Floor>. AsNoTracking
            // returns entities that the context does not track.
            return ((DbQuery<Floor>)Context.Floors)
                .AsNoTracking()
                .Where(floor => floor.VirtualControllerID != null 
                                && floor.VirtualControllerID.Value == virtualControllerId 
                                && !floor.ModificationInfo.Deleted)
                .ToList();
        }

        protected override IList<AuthorizedObject> GetAllAuthorizedObjectsWithParameters(int virtualControllerId)
        {
            var floors = GetAllObjects(virtualControllerId);
            var values = GetAllParameters();

            var result = new List<AuthorizedObject>();
            // Output is floor-major: floors 5 and 7 give (5,0), (5,1), (7,0), (7,1). No floors
            // gives an empty list.
            foreach (var floor in floors)
            {
                foreach (var authorizedValue in values)
                {
                    result.Add(new AuthorizedObject(floor, authorizedValue));
                }
            }

            return result;
        }
    }
}
