/*
 * Works out which (object, parameter) pairs a credential may use for a given function code on a
 * virtual controller at a logging place, using rights, rules and schedules read from
 * VirtualControllerDataCache. Derived classes supply the full parameter list, the full object list
 * and the master result through three abstract methods. A master-exception credential gets the
 * derived master result directly. Otherwise, complementary rights contribute rules that are copied
 * into every main rights. Negative rules can then cancel the whole answer or remove single objects
 * and parameters from the union of what each main rights grants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Dratara.Domain.Common;
using Dratara.Domain.Common.Entities;
using Dratara.Infrastructure.Utils.Extensions;
using Dratara.Infrastructure.VirtualController.Core;
using Dratara.Racs.Domain.MainModule.Entities;
using Dratara.Racs.Infrastructure.Data.EF.CodeFirst;

namespace Dratara.Infrastructure.VirtualController.Elevator.CallInterface
{
    /// <summary>
    /// Base for calculators that share the rule evaluation and differ only in how the universes of
    /// objects and parameters are produced.
    /// </summary>
    public abstract class AbstractAuthorizedObjectsWithParameterCalculator
    {
        #region private static members

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region protected abstract members

        /// <summary>
        /// Stored for derived classes; the methods here read everything from the cache singleton
        /// instead.
        /// </summary>
        protected readonly IRacsDataContext Context;

        /// <summary>
        /// Universe of parameter values, used when a rule says AllParameters or a rights grants all
        /// function parameters.
        /// </summary>
        protected abstract IList<int> GetAllParameters();
        /// <summary>
        /// Universe of object IDs for one controller, used for AllObjects rules and for rights with
        /// IncludeAllAuthorizations.
        /// </summary>
        protected abstract IList<int> GetAllObjects(int virtualControllerId);

        /// <summary>
        /// Returned unchanged for master-exception credentials, with no rule, schedule or
        /// logging-place check.
        /// </summary>
        protected abstract IList<AuthorizedObject> GetAllAuthorizedObjectsWithParameters(int virtualControllerId);

        #endregion

        #region constructors

        protected AbstractAuthorizedObjectsWithParameterCalculator(IRacsDataContext context)
        {
            Context = context;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Any exception is logged and turned into an empty list, so callers cannot tell a failure
        /// from a credential with no authorizations.
        /// </summary>
        public IList<AuthorizedObject> GetAuthorizedObjects(FunctionCode functionCode, int credentialId, int virtualControllerId, int loggingPlaceId)
        {
            try
            {
                // Get master rights
                var masterException = false;
                // A credential absent from the cache is treated as non-master and goes through
                // normal rule evaluation.
                if (VirtualControllerDataCache.Instance.GetAccessCredentials().ContainsKey(credentialId))
                    masterException = VirtualControllerDataCache.Instance.GetAccessCredentials()[credentialId].MasterException;

                if (masterException)
                {
                    return GetAllAuthorizedObjectsWithParameters(virtualControllerId);
                }

                // Only unexpired assignments count; a credential without assignments leaves this
                // empty, so no rights match below and the result is empty.
                var assignedRightsIds = new List<int>();
                if (VirtualControllerDataCache.Instance.GetAccessCredentialRightses().ContainsKey(credentialId))
                    assignedRightsIds.AddRange(VirtualControllerDataCache.Instance.GetAccessCredentialRightses()[credentialId].Where(r => !r.IsExpired()).Select(r => r.RightsID));

                // Keeps enabled, assigned rights whose own function or any function of its group
                // has the requested code; expiry is checked after ToList, in memory.
                var controllerRightses = VirtualControllerDataCache.Instance.GetAccessRights()
                    .Where(rights => rights.Enable
                                 && (rights.Function != null && rights.Function.Code == (int)functionCode ||
                                     rights.FunctionGroup != null && rights.FunctionGroup.Functions
                                         .Any(function => function.FunctionCode == (int)functionCode))
                                 && assignedRightsIds.Contains(rights.ID))
                    .ToList().Where(rights => !rights.IsExpired()).ToList();

                // Schedule activity is judged once against local DateTime.Now and reused for every
                // rule check below.
                var activePeriodSchedules = VirtualControllerDataCache.Instance.GetSchedules()
                    .Where(s => s.Type == (byte)ScheduleType.PeriodWeekday && s.IsActiveAt(DateTime.Now))
                    .ToArray();

                var complementaryRules = GetActiveComplementaryRules(controllerRightses, activePeriodSchedules);
                var enabledMainRights = new List<AccessRights>();
                // Complementary rules are appended to these Clone() results, not to the
                // AccessRights objects returned by the cache.
                enabledMainRights.AddRange(controllerRightses.Where(rights => rights.IsMain()).Select(rights => rights.Clone()));

                if (complementaryRules.Any())
                {
                    CompleteMainRightsWithComplementaryRules(enabledMainRights, complementaryRules);
                }

                // Positive evaluation only uses rights that cover this logging place, and only
                // their enabled rules whose time range is currently active.
                var enabledRules = enabledMainRights
                    .Where(rights => IsRightsIncludeCorrespondingAuthorizations(rights, loggingPlaceId, activePeriodSchedules))
                    .SelectMany(rights => rights.Rules)
                    .Where(rule => rule.Enable && IsRuleActive(rule, activePeriodSchedules))
                    .ToList();

                // Negative rules are taken from every main rights, including the copied
                // complementary ones, whether or not the rights covers the logging place; a rule
                // counts when it is AllTimeRanges or its schedule is active.
                var enabledComplementaryRules = enabledMainRights
                    .SelectMany(rights => rights.Rules)
                    .Where(rule => rule.Enable && rule.IsNegative() &&
                                   (rule.TimeRangeSpecifier == (short)AccessRuleAndAccessRightsSpecifier.AllTimeRanges ||
                                    rule.ScheduleID.HasValue && activePeriodSchedules.Any(schedule => schedule.ID == rule.ScheduleID.Value)))
                    .ToList();

                var analyzer = new AccessRulesAnalyzer(enabledRules);
                var enabledComplementaryAnalyzer = new AccessRulesAnalyzer(enabledComplementaryRules);

                var positiveObjectsFromRules = analyzer.GetPositiveRules(AccessRuleTarget.AccessObject);

                var positiveParametersFromRules = analyzer.GetPositiveRules(AccessRuleTarget.Function);
                var negativeParametersFromRules = enabledComplementaryAnalyzer.GetNegativeRules(AccessRuleTarget.Function);
                // Negative rules that target a function group are treated as logging-place denials
                // in the check below.
                var negativeLoggingPlacesFromRules = enabledComplementaryAnalyzer.GetNegativeRules(AccessRuleTarget.FunctionGroup);

                var negativeObjectsFromRules = enabledComplementaryAnalyzer.GetNegativeRules(AccessRuleTarget.AccessObject);

                // Example: a negative rule whose ParameterValue equals loggingPlaceId, or one
                // specifying AllParameters, denies everything at this place.
                if (negativeLoggingPlacesFromRules.Any(rule => rule.ParameterSpecifier == (byte)AccessRuleAndAccessRightsSpecifier.AllParameters || rule.ParameterValue == loggingPlaceId))
                {
                    return NoneObjects;
                }

                // A negative AllObjects rule or a negative AllParameters rule denies everything,
                // whatever the positive rules grant.
                if (negativeObjectsFromRules.Any(rule => rule.ParameterSpecifier == (byte)AccessRuleAndAccessRightsSpecifier.AllObjects))
                {
                    return NoneObjects;
                }

                if (negativeParametersFromRules.Any(rule => rule.ParameterSpecifier == (byte)AccessRuleAndAccessRightsSpecifier.AllParameters))
                {
                    return NoneObjects;
                }

                var allParameters = GetAllParameters();
                var negativeParameters = GetParametersFromRules(negativeParametersFromRules, allParameters);
                // Example: all parameters {1,2,3} and negative parameters {1,2,3} give an empty
                // result; an empty parameter universe also makes All true and returns empty.
                if (allParameters.All(parameter => negativeParameters.Contains(parameter)))
                {
                    return NoneObjects;
                }

                var negativeObjectsIds = GetObjectsFromRules(virtualControllerId, negativeObjectsFromRules);

                var allowedAuthorizedObjects = new List<AuthorizedObject>();
                // The result is the union over main rights; each rights is evaluated only with its
                // own positive rules, matched by AccessRightsID.
                foreach (var enabledMainRight in enabledMainRights)
                {
                    var positiveAccessObjectRules = positiveObjectsFromRules.Where(rule => rule.AccessRightsID == enabledMainRight.ID);
                    var positiveParameterRules = positiveParametersFromRules.Where(rule => rule.AccessRightsID == enabledMainRight.ID);

                    var enabledObjectsIds = GetRulesObjectsIdsIncludeRightsConfiguration(virtualControllerId, positiveAccessObjectRules, enabledMainRight);
                    var enabledParameters = GetRulesParametersIncludeRightsConfiguration(positiveParameterRules, allParameters, enabledMainRight);

                    // Cross product of granted objects and parameters minus negatives. Example:
                    // objects {10,11}, parameters {1,2}, negative parameter 2 gives (10,1) and
                    // (11,1).
                    foreach (var positiveObjectId in enabledObjectsIds)
                    {
                        if (!negativeObjectsIds.Contains(positiveObjectId))
                        {
                            foreach (var positiveParameter in enabledParameters)
                            {
                                // Forbidden parameters
                                if (negativeParameters.Contains(positiveParameter))
                                    continue;

                                // Already added authorized object
                                if (allowedAuthorizedObjects.Any(
                                    authorizedObject =>
                                        authorizedObject.ObjectId == positiveObjectId &&
                                        authorizedObject.ParameterValue == positiveParameter))
                                    continue;

                                allowedAuthorizedObjects.Add(new AuthorizedObject(positiveObjectId, positiveParameter));
                            }
                        }
                    }
                }

                return allowedAuthorizedObjects;
            }
            catch (Exception ex)
            {
                _logger.Error("Invoke: GetOtisAuthorizedFloors. Error. Details: " + ex.Message + ". Stack trace: " + ex.StackTrace);
                return NoneObjects;
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// SpecificTimeRange without a ScheduleID, and any other specifier value, count as
        /// inactive.
        /// </summary>
        private bool IsRuleActive(AccessRule rule, IEnumerable<Schedule> activeSchedules)
        {
            if (rule.TimeRangeSpecifier == (short)AccessRuleAndAccessRightsSpecifier.AllTimeRanges) return true;
            if (rule.TimeRangeSpecifier == (short)AccessRuleAndAccessRightsSpecifier.SpecificTimeRange)
            {
                if (rule.ScheduleID.HasValue)
                {
                    return activeSchedules.Any(schedule => schedule.ID == rule.ScheduleID.Value);
                }
            }

            return false;
        }

        /// <summary>
        /// Gathers the active enabled rules owned by the complementary rights, plus synthetic rules
        /// standing for their blanket flags.
        /// </summary>
        private static List<AccessRule> GetActiveComplementaryRules(IEnumerable<AccessRights> enabledRights, IEnumerable<Schedule> activeSchedules)
        {
            var enabledComplementaryRights = enabledRights.Where(rights => rights.IsComplementary());
            var activeOtisEnabledRules = new List<AccessRule>();

            if (enabledComplementaryRights.Any())
            {
                var enabledComplementaryRightsIds = enabledComplementaryRights.Select(rights => rights.ID).ToList();
                var activeComplementaryEnabledRules =
                    VirtualControllerDataCache.Instance.GetRules()
                        .Where(rule =>
                            rule.Enable &&
                            enabledComplementaryRightsIds.Contains(rule.AccessRightsID.Value))
                        .ToList()
                        .Where(rule => rule.TimeRangeSpecifier == (byte)AccessRuleAndAccessRightsSpecifier.AllTimeRanges ||
                                       (rule.ScheduleID != null && activeSchedules.Any(schedule => schedule.ID == rule.ScheduleID.Value)))
                        .ToList();

                activeOtisEnabledRules.AddRange(activeComplementaryEnabledRules);

                // IncludeAllAuthorizations adds both synthetic rules (function group and function
                // targets); otherwise each narrower flag adds only its own target's rule. All are
                // built with the AllTimeRanges specifier and the Complementary destination type.
                if (enabledComplementaryRights.Any(rights => rights.IncludeAllAuthorizations))
                {
                    activeOtisEnabledRules.Add(AccessRule.CreateNew(
                        ruleTargetObjectId: (byte)AccessRuleTarget.FunctionGroup,
                        ruleDestinationType: (byte)AccessRuleDestinationType.Complementary,
                        specifier: (byte)AccessRuleAndAccessRightsSpecifier.AllTimeRanges));

                    activeOtisEnabledRules.Add(AccessRule.CreateNew(
                        ruleTargetObjectId: (byte)AccessRuleTarget.Function,
                        ruleDestinationType: (byte)AccessRuleDestinationType.Complementary,
                        specifier: (byte)AccessRuleAndAccessRightsSpecifier.AllTimeRanges));
                }
                else
                {
                    if (enabledComplementaryRights.Any(rightes => rightes.IncludeAuthorizationForAllAccessPoints))
                    {
                        activeOtisEnabledRules.Add(AccessRule.CreateNew(
                            ruleTargetObjectId: (byte)AccessRuleTarget.FunctionGroup,
                            ruleDestinationType: (byte)AccessRuleDestinationType.Complementary,
                            specifier: (byte)AccessRuleAndAccessRightsSpecifier.AllTimeRanges));
                    }

                    if (enabledComplementaryRights.Any(rightes => rightes.IncludeAuthorizationForAllFunctionParameters))
                    {
                        activeOtisEnabledRules.Add(AccessRule.CreateNew(
                            ruleTargetObjectId: (byte)AccessRuleTarget.Function,
                            ruleDestinationType: (byte)AccessRuleDestinationType.Complementary,
                            specifier: (byte)AccessRuleAndAccessRightsSpecifier.AllTimeRanges));
                    }
                }
            }

            return activeOtisEnabledRules;
        }

        /// <summary>
        /// Each complementary rule is cloned per main rights and re-owned by its ID, so the
        /// AccessRightsID filtering in the main loop picks them up. Example: 2 main rights and 3
        /// rules add 6 clones.
        /// </summary>
        private void CompleteMainRightsWithComplementaryRules(List<AccessRights> enabledMainRights, List<AccessRule> complementaryRules)
        {
            enabledMainRights.ForEach(rights =>
            {
                complementaryRules.ForEach(rule =>
                {
                    var r = rule.Clone();
                    r.AccessRightsID = rights.ID;
                    rights.Rules.Add(r);
                });
            });
        }

        /// <summary>
        /// A new list on each read, so a caller changing one result cannot affect another.
        /// </summary>
        private IList<AuthorizedObject> NoneObjects
        {
            get { return new List<AuthorizedObject>(); }
        }

        /// <summary>
        /// The blanket flags admit the rights outright; otherwise it needs an enabled, positive,
        /// currently active access-point rule that covers all parameters or names this logging
        /// place.
        /// </summary>
        private bool IsRightsIncludeCorrespondingAuthorizations(AccessRights accessRights, int loggingPlaceId, IEnumerable<Schedule> activeSchedules)
        {
            if (accessRights.IncludeAllAuthorizations || accessRights.IncludeAuthorizationForAllAccessPoints)
            {
                return true;
            }

            foreach (var rule in accessRights.Rules) 
            {
                if (rule.Enable && rule.IsAccessPointRule() && rule.IsPositive() && (rule.ParameterSpecifier == (byte)AccessRuleAndAccessRightsSpecifier.AllParameters || (rule.ParameterValue.HasValue && rule.ParameterValue.Value == loggingPlaceId)) && IsRuleActive(rule, activeSchedules))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Either blanket flag grants the full parameter universe before any rule is looked at.
        /// </summary>
        private IList<int> GetRulesParametersIncludeRightsConfiguration(IEnumerable<AccessRule> rules, IList<int> allParameters, AccessRights accessRights)
        {
            if (accessRights.IncludeAllAuthorizations || accessRights.IncludeAuthorizationForAllFunctionParameters)
            {
                return allParameters;
            }

            return GetParametersFromRules(rules, allParameters);
        }

        /// <summary>
        /// One AllParameters rule outweighs every specific one; otherwise distinct specific values
        /// are returned, and rules with other specifiers or no value are ignored.
        /// </summary>
        private IList<int> GetParametersFromRules(IEnumerable<AccessRule> rules, IList<int> allParameters)
        {
            if (rules.Any(rule => rule.ParameterSpecifier == (byte)AccessRuleAndAccessRightsSpecifier.AllParameters))
            {
                return allParameters;
            }
            return rules
                .Where(rule => rule.ParameterSpecifier == (byte)AccessRuleAndAccessRightsSpecifier.Parameter && rule.ParameterValue.HasValue)
                .Select(rule => rule.ParameterValue.Value)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Only IncludeAllAuthorizations grants every object;
        /// IncludeAuthorizationForAllAccessPoints has no effect on objects here.
        /// </summary>
        private IList<int> GetRulesObjectsIdsIncludeRightsConfiguration(int virtualControllerId, IEnumerable<AccessRule> rules, AccessRights accessRights)
        {
            if (accessRights.IncludeAllAuthorizations)
            {
                return GetAllObjects(virtualControllerId);
            }

            return GetObjectsFromRules(virtualControllerId, rules);
        }

        /// <summary>
        /// Unlike the parameter variant this list is not made distinct; duplicates are absorbed
        /// later by Contains checks and the duplicate-pair test.
        /// </summary>
        private IList<int> GetObjectsFromRules(int virtualControllerId, IEnumerable<AccessRule> rules)
        {
            if (rules.Any(rule => rule.ParameterSpecifier == (byte)AccessRuleAndAccessRightsSpecifier.AllObjects))
            {
                return GetAllObjects(virtualControllerId);
            }
            var result = new List<int>();
            foreach (var rule in rules)
            {
                if (rule.ParameterSpecifier != (byte)AccessRuleAndAccessRightsSpecifier.Parameter) continue;
                if (rule.ParameterValue.HasValue)
                {
                    result.Add(rule.ParameterValue.Value);
                }
            }

            return result;
        }

        #endregion
    }
}
