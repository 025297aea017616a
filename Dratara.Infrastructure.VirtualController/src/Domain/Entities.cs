/*
 * Entities of the access-control data as the virtual controller reads them, with the small checks
 * it decides by. These cover expiry against local time, whether a schedule covers a moment, a
 * rule's sign and target, and copying rights together with their rules. IRacsDataContext exposes
 * each entity as an Entity Framework DbSet, and VirtualControllerDataCache.Load joins rules to
 * rights by AccessRightsID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dratara.Domain.Common;
using Dratara.Domain.Common.Entities;

namespace Dratara.Racs.Domain.MainModule.Entities
{
    public class Floor
    {
        public int ID { get; set; }
        public int? VirtualControllerID { get; set; }
        public ModificationInfo ModificationInfo { get; set; } = new ModificationInfo();
    }

    public class AccessCredential
    {
        public int ID { get; set; }
        /// <summary>A master credential is granted everything, whatever its rights say.</summary>
        public bool MasterException { get; set; }
    }

    /// <summary>Access rights assigned to a credential, until ValidTo.</summary>
    public class AccessCredentialRights
    {
        public int ID { get; set; }
        public int CredentialID { get; set; }
        public int RightsID { get; set; }
        public DateTime? ValidTo { get; set; }

        /// <summary>
        /// A null ValidTo never expires. The check uses local DateTime.Now with a strict
        /// comparison, so rights valid to 10:00 still count at exactly 10:00.
        /// </summary>
        public bool IsExpired() => ValidTo.HasValue && ValidTo.Value < DateTime.Now;
    }

    public class Schedule
    {
        public int ID { get; set; }
        public byte Type { get; set; }
        /// <summary>PeriodWeekday: the weekdays, bit 0 Monday to bit 6 Sunday.</summary>
        public byte Weekdays { get; set; }
        public TimeSpan TimeFrom { get; set; }
        public TimeSpan TimeTo { get; set; }
        /// <summary>Period: the dates.</summary>
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }

        public bool IsActiveAt(DateTime time)
        {
            // Both dates are inclusive. If DateFrom or DateTo is null, the lifted comparison is
            // false and the schedule is never active. Any Type other than Period is read as
            // PeriodWeekday.
            if (Type == (byte)ScheduleType.Period)
                return DateFrom <= time && time <= DateTo;

            // DayOfWeek counts Sunday as 0; adding 6 mod 7 maps Monday to 0 and Sunday to 6. For
            // example, Wednesday (3) gives bit 2, which is mask 4.
            var weekdayBit = ((int)time.DayOfWeek + 6) % 7;
            // TimeFrom is inclusive and TimeTo is exclusive, so 08:00–17:00 covers 08:00 but not
            // 17:00.
            return (Weekdays & (1 << weekdayBit)) != 0 && TimeFrom <= time.TimeOfDay && time.TimeOfDay < TimeTo;
        }
    }

    public class AccessRule
    {
        public int ID { get; set; }
        public int? AccessRightsID { get; set; }
        public bool Enable { get; set; } = true;
        public byte RuleTargetObjectID { get; set; }
        public byte RuleDestinationType { get; set; }
        public short TimeRangeSpecifier { get; set; }
        public int? ScheduleID { get; set; }
        public byte ParameterSpecifier { get; set; }
        public int? ParameterValue { get; set; }

        /// <summary>A rule for the whole target (all parameters) whose time range is the specifier.</summary>
        public static AccessRule CreateNew(byte ruleTargetObjectId, byte ruleDestinationType, byte specifier)
        {
            // The byte specifier is stored in the short TimeRangeSpecifier. Enable stays true, and
            // ScheduleID, ParameterValue and AccessRightsID stay null.
            return new AccessRule
            {
                RuleTargetObjectID = ruleTargetObjectId,
                RuleDestinationType = ruleDestinationType,
                TimeRangeSpecifier = specifier,
                ParameterSpecifier = (byte)AccessRuleAndAccessRightsSpecifier.AllParameters
            };
        }

        /// <summary>
        /// Every field is a value type, so the copy shares nothing with the original.
        /// </summary>
        public AccessRule Clone() => (AccessRule)MemberwiseClone();

        public bool IsNegative() => RuleDestinationType == (byte)AccessRuleDestinationType.Negative;

        /// <summary>
        /// Anything that isn't Negative counts as positive, Complementary (2) and unknown values
        /// included.
        /// </summary>
        public bool IsPositive() => !IsNegative();

        /// <summary>Rules on logging places (access points) target function groups.</summary>
        public bool IsAccessPointRule() => RuleTargetObjectID == (byte)AccessRuleTarget.FunctionGroup;
    }

    public class AccessRights
    {
        public int ID { get; set; }
        public bool Enable { get; set; } = true;
        /// <summary>Complementary rights add their rules to the credential's main rights.</summary>
        public bool Complementary { get; set; }
        public DateTime? ValidTo { get; set; }
        public Function Function { get; set; }
        public FunctionGroup FunctionGroup { get; set; }
        public bool IncludeAllAuthorizations { get; set; }
        public bool IncludeAuthorizationForAllAccessPoints { get; set; }
        public bool IncludeAuthorizationForAllFunctionParameters { get; set; }
        public List<AccessRule> Rules { get; set; } = new List<AccessRule>();

        public bool IsMain() => !Complementary;

        public bool IsComplementary() => Complementary;

        public bool IsExpired() => ValidTo.HasValue && ValidTo.Value < DateTime.Now;

        /// <summary>A copy with its own list of copied rules.</summary>
        public AccessRights Clone()
        {
            // MemberwiseClone shares Function and FunctionGroup with the original. Only the rule
            // list is replaced, so changing the clone's rules leaves the original's rules
            // untouched.
            var clone = (AccessRights)MemberwiseClone();
            clone.Rules = Rules.Select(rule => rule.Clone()).ToList();
            return clone;
        }
    }
}

namespace Dratara.Racs.Infrastructure.Data.EF.CodeFirst
{
    using System.Data.Entity;
    using Dratara.Racs.Domain.MainModule.Entities;

    /// <summary>The access-control server's data, as the server hands it to the virtual controller.</summary>
    public interface IRacsDataContext
    {
        DbSet<Floor> Floors { get; }
        DbSet<AccessCredential> AccessCredentials { get; }
        DbSet<AccessCredentialRights> AccessCredentialRightses { get; }
        DbSet<AccessRights> AccessRights { get; }
        DbSet<AccessRule> AccessRules { get; }
        DbSet<Schedule> Schedules { get; }
    }
}
