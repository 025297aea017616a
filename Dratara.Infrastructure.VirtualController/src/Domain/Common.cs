using System.Collections.Generic;

namespace Dratara.Domain.Common
{
    /// <summary>Functions that access rights grant.</summary>
    public enum FunctionCode
    {
        Access = 1,
        ElevatorCall = 40
    }

    public enum ScheduleType : byte
    {
        /// <summary>One period of dates.</summary>
        Period = 1,
        /// <summary>Times of day on chosen weekdays.</summary>
        PeriodWeekday = 2
    }

    /// <summary>What a rule names: access objects (floors), function parameters, or logging places.</summary>
    public enum AccessRuleTarget : byte
    {
        AccessObject = 1,
        Function = 2,
        FunctionGroup = 3
    }

    /// <summary>Whether a rule grants, denies, or was added by complementary rights (and grants).</summary>
    public enum AccessRuleDestinationType : byte
    {
        Positive = 0,
        Negative = 1,
        Complementary = 2
    }

    /// <summary>
    /// One specifier for both the time range and the parameter of a rule: "all" or "a specific one".
    /// </summary>
    public enum AccessRuleAndAccessRightsSpecifier : byte
    {
        AllTimeRanges = 0,
        AllParameters = 0,
        AllObjects = 0,
        SpecificTimeRange = 1,
        Parameter = 1
    }
}

namespace Dratara.Domain.Common.Entities
{
    public class ModificationInfo
    {
        public bool Deleted { get; set; }
    }

    public class Function
    {
        public int ID { get; set; }
        public int Code { get; set; }
    }

    public class FunctionGroupFunction
    {
        public int FunctionCode { get; set; }
    }

    public class FunctionGroup
    {
        public int ID { get; set; }
        public List<FunctionGroupFunction> Functions { get; set; } = new List<FunctionGroupFunction>();
    }
}
