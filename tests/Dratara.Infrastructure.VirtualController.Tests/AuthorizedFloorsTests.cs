/*
 * Checks which elevator floors, each paired with a function parameter value, a credential may call
 * at controller 1 from a given logging place. Each case builds an in-memory data set of floors,
 * one credential, its rights assignments, rights, rules and three schedules. It loads that set
 * into the shared VirtualControllerDataCache, runs AuthorizedElevatorFloorsWithParameterCalculator
 * and compares a "floor:parameter" string. Granting gives rights 10 floors 1 and 2 with parameter
 * 0 at Place. The tests then add flags, complementary rights, negative rules or schedules and
 * check how the result grows or shrinks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dratara.Domain.Common;
using Dratara.Domain.Common.Entities;
using Dratara.Infrastructure.VirtualController.Core;
using Dratara.Infrastructure.VirtualController.Elevator.CallInterface;
using Dratara.Racs.Domain.MainModule.Entities;
using RacsHost;
using Xunit;

namespace Dratara.Infrastructure.VirtualController.Tests
{
    public class AuthorizedFloorsTests
    {
        /// <summary>
        /// Controller is the one whose floors are asked for; Place and OtherPlace are logging
        /// places.
        /// </summary>
        private const int Credential = 1001, Place = 5, OtherPlace = 6, Controller = 1;
        /// <summary>
        /// Short names for the rule targets as these tests use them: Objects selects floors,
        /// Parameters selects parameter values and Places selects logging places.
        /// </summary>
        private const byte Objects = (byte)AccessRuleTarget.AccessObject, Parameters = (byte)AccessRuleTarget.Function, Places = (byte)AccessRuleTarget.FunctionGroup;
        private const byte Deny = (byte)AccessRuleDestinationType.Negative;
        /// <summary>
        /// Always sets all seven weekday bits over a full day and Never sets none. DatesNow is a
        /// Period schedule from yesterday to tomorrow.
        /// </summary>
        private static readonly Schedule Always = new Schedule { ID = 1, Type = (byte)ScheduleType.PeriodWeekday, Weekdays = 127, TimeTo = TimeSpan.FromDays(1) };
        private static readonly Schedule Never = new Schedule { ID = 2, Type = (byte)ScheduleType.PeriodWeekday, Weekdays = 0, TimeTo = TimeSpan.FromDays(1) };
        private static readonly Schedule DatesNow = new Schedule { ID = 3, Type = (byte)ScheduleType.Period, DateFrom = DateTime.Now.AddDays(-1), DateTo = DateTime.Now.AddDays(1) };

        /// <summary>
        /// A null value makes the rule cover all parameters and a null schedule all time ranges;
        /// destination 0 gives a granting rule.
        /// </summary>
        private static AccessRule Rule(int rights, byte target, int? value, byte destination = 0, int? schedule = null) => new AccessRule
        {
            AccessRightsID = rights,
            RuleTargetObjectID = target,
            RuleDestinationType = destination,
            ParameterSpecifier = (byte)(value.HasValue ? AccessRuleAndAccessRightsSpecifier.Parameter : AccessRuleAndAccessRightsSpecifier.AllParameters),
            ParameterValue = value,
            TimeRangeSpecifier = (short)(schedule.HasValue ? AccessRuleAndAccessRightsSpecifier.SpecificTimeRange : AccessRuleAndAccessRightsSpecifier.AllTimeRanges),
            ScheduleID = schedule
        };

        private static AccessRights Rights(int id, Action<AccessRights> setup = null)
        {
            // Rights default to the elevator call function, and setup may change them before use.
            var rights = new AccessRights { ID = id, Function = new Function { Code = (int)FunctionCode.ElevatorCall } };
            setup?.Invoke(rights);
            return rights;
        }

        /// <summary>Floors 1-3 of controller 1 (4 deleted, 9 on controller 2); rights 10 grants floors 1 and 2 at Place.</summary>
        private static string Calculate(IEnumerable<AccessRights> rights, IEnumerable<AccessRule> rules, bool master = false, DateTime? assignmentValidTo = null, int place = Place)
        {
            // Materialised once so that the assignments and the rights list refer to the same
            // objects.
            rights = rights.ToList();
            var context = new InMemoryRacsDataContext(new InMemoryRacsDataContext.Data
            {
                Floors = new[] { 1, 2, 3, 4, 9 }.Select(id => new Floor { ID = id, VirtualControllerID = id == 9 ? 2 : 1, ModificationInfo = new ModificationInfo { Deleted = id == 4 } }).ToList(),
                Credentials = new List<AccessCredential> { new AccessCredential { ID = Credential, MasterException = master } },
                CredentialRights = rights.Select(r => new AccessCredentialRights { CredentialID = Credential, RightsID = r.ID, ValidTo = assignmentValidTo }).ToList(),
                Rights = rights.ToList(),
                Rules = rules.ToList(),
                Schedules = new List<Schedule> { Always, Never, DatesNow }
            });
            // The cache is a process-wide singleton, reloaded from this context on every call
            // before the calculator runs.
            VirtualControllerDataCache.Instance.Load(context);
            var floors = new AuthorizedElevatorFloorsWithParameterCalculator(context).GetAuthorizedObjects(FunctionCode.ElevatorCall, Credential, Controller, place);
            // An empty string means no floor is authorized.
            return string.Join(" ", floors.Select(f => $"{f.ObjectId}:{f.ParameterValue}"));
        }

        /// <summary>
        /// Rights 10 grant place Place, floors 1 and 2 and parameter 0.
        /// </summary>
        private static readonly AccessRule[] Granting = { Rule(10, Places, Place), Rule(10, Objects, 1), Rule(10, Objects, 2), Rule(10, Parameters, 0) };

        [Fact]
        public void GrantsTheFloorsAndParametersOfTheRightsAtTheirLoggingPlace()
        {
            Assert.Equal("1:0 2:0", Calculate(new[] { Rights(10) }, Granting));
            // The same rights at another place, for another function or when disabled grant
            // nothing.
            Assert.Equal("", Calculate(new[] { Rights(10) }, Granting, place: OtherPlace));
            Assert.Equal("", Calculate(new[] { Rights(10, r => r.Function = new Function { Code = (int)FunctionCode.Access }) }, Granting));
            Assert.Equal("", Calculate(new[] { Rights(10, r => r.Enable = false) }, Granting));
        }

        [Fact]
        public void MasterCredentialGetsEveryFloorWithEveryParameter()
        {
            // A master exception credential gets floors 1 to 3 with both parameter values, even
            // though a rule denies all floors. Deleted floor 4 and floor 9 of controller 2 stay
            // out.
            Assert.Equal("1:0 1:1 2:0 2:1 3:0 3:1", Calculate(new[] { Rights(10) }, Granting.Append(Rule(10, Objects, null, Deny)), master: true));
        }

        [Fact]
        public void RightsWithAFunctionGroupCount()
        {
            var group = new FunctionGroup { Functions = { new FunctionGroupFunction { FunctionCode = (int)FunctionCode.ElevatorCall } } };
            // Rights with no function but with a group that contains the elevator call function
            // count the same.
            Assert.Equal("1:0 2:0", Calculate(new[] { Rights(10, r => { r.Function = null; r.FunctionGroup = group; }) }, Granting));
        }

        [Fact]
        public void ExpiredRightsAndAssignmentsGrantNothing()
        {
            // A past ValidTo on either the rights or the assignment removes everything, while
            // future ones keep the grant.
            Assert.Equal("", Calculate(new[] { Rights(10, r => r.ValidTo = DateTime.Now.AddMinutes(-1)) }, Granting));
            Assert.Equal("", Calculate(new[] { Rights(10) }, Granting, assignmentValidTo: DateTime.Now.AddMinutes(-1)));
            Assert.Equal("1:0 2:0", Calculate(new[] { Rights(10, r => r.ValidTo = DateTime.Now.AddDays(1)) }, Granting, assignmentValidTo: DateTime.Now.AddDays(1)));
        }

        [Fact]
        public void IncludeFlagsWidenTheRights()
        {
            // All access points ignores the place, and all function parameters adds parameter 1.
            // All authorizations grants every floor and parameter with no rules at all.
            Assert.Equal("1:0 2:0", Calculate(new[] { Rights(10, r => r.IncludeAuthorizationForAllAccessPoints = true) }, Granting, place: OtherPlace));
            Assert.Equal("1:0 1:1 2:0 2:1", Calculate(new[] { Rights(10, r => r.IncludeAuthorizationForAllFunctionParameters = true) }, Granting));
            Assert.Equal("1:0 1:1 2:0 2:1 3:0 3:1", Calculate(new[] { Rights(10, r => r.IncludeAllAuthorizations = true) }, Array.Empty<AccessRule>(), place: OtherPlace));
        }

        [Fact]
        public void ComplementaryRightsAddTheirRulesToTheMainRights()
        {
            var complementary = Rights(20, r => r.Complementary = true);
            // The rules of complementary rights 20 add floor 3 to what rights 10 grant.
            Assert.Equal("1:0 2:0 3:0", Calculate(new[] { Rights(10), complementary }, Granting.Append(Rule(20, Objects, 3))));
            // Flags on complementary rights widen the main rights: parameters 0 and 1, and with
            // all authorizations another place too, while the floors stay those of rights 10.
            Assert.Equal("1:0 1:1 2:0 2:1", Calculate(new[] { Rights(10), Rights(20, r => { r.Complementary = true; r.IncludeAuthorizationForAllFunctionParameters = true; }) }, Granting));
            Assert.Equal("1:0 1:1 2:0 2:1", Calculate(new[] { Rights(10), Rights(20, r => { r.Complementary = true; r.IncludeAllAuthorizations = true; }) }, Granting, place: OtherPlace));
            // A complementary rule whose schedule is never active adds nothing.
            Assert.Equal("1:0 2:0", Calculate(new[] { Rights(10), complementary }, Granting.Append(Rule(20, Objects, 3, schedule: Never.ID))));
            // Complementary rights alone grant nothing, even with a full copy of the granting
            // rules; Clone leaves the shared Granting array unchanged.
            Assert.Equal("", Calculate(new[] { complementary }, Granting.Select(r => { var c = r.Clone(); c.AccessRightsID = 20; return c; })));
        }

        [Fact]
        public void NegativeRulesDeny()
        {
            // Parameters are widened to 0 and 1 so that denying a single parameter becomes
            // visible.
            var rights = new[] { Rights(10, r => r.IncludeAuthorizationForAllFunctionParameters = true) };
            // Each negative rule removes what it names: this place, any place, floor 1, every
            // floor, parameter 1 or every parameter. Denying another place changes nothing.
            Assert.Equal("", Calculate(rights, Granting.Append(Rule(10, Places, Place, Deny))));
            Assert.Equal("1:0 1:1 2:0 2:1", Calculate(rights, Granting.Append(Rule(10, Places, OtherPlace, Deny))));
            Assert.Equal("", Calculate(rights, Granting.Append(Rule(10, Places, null, Deny))));
            Assert.Equal("2:0 2:1", Calculate(rights, Granting.Append(Rule(10, Objects, 1, Deny))));
            Assert.Equal("", Calculate(rights, Granting.Append(Rule(10, Objects, null, Deny))));
            Assert.Equal("1:0 2:0", Calculate(rights, Granting.Append(Rule(10, Parameters, 1, Deny))));
            Assert.Equal("", Calculate(rights, Granting.Append(Rule(10, Parameters, null, Deny))));
            // A negative rule whose schedule is never active denies nothing.
            Assert.Equal("1:0 1:1 2:0 2:1", Calculate(rights, Granting.Append(Rule(10, Objects, 1, Deny, Never.ID))));
        }

        [Fact]
        public void RulesCountOnlyWhileTheirScheduleIsActive()
        {
            // A rule counts under Always and not under Never; the DatesNow period alone doesn't
            // make it count here.
            Assert.Equal("1:0 2:0 3:0", Calculate(new[] { Rights(10) }, Granting.Append(Rule(10, Objects, 3, schedule: Always.ID))));
            Assert.Equal("1:0 2:0", Calculate(new[] { Rights(10) }, Granting.Append(Rule(10, Objects, 3, schedule: Never.ID))));
            Assert.Equal("1:0 2:0", Calculate(new[] { Rights(10) }, Granting.Append(Rule(10, Objects, 3, schedule: DatesNow.ID))));
            // Without the unconditional place rule, a place rule under Never leaves no place and
            // so no floors.
            Assert.Equal("", Calculate(new[] { Rights(10) }, Granting.Skip(1).Append(Rule(10, Places, Place, schedule: Never.ID))));
        }
    }
}
