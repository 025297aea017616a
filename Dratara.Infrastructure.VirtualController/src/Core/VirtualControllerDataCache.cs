/*
 * Holds an in-memory snapshot of the access data the virtual controller decides by, and splits
 * rules by target and sign. Load reads the data context and replaces each collection rather than
 * changing it. The getters hand out whichever collections are current, without copying them.
 * AccessRulesAnalyzer works on its own copy of the rules it is given.
 */
using System.Collections.Generic;
using System.Linq;
using Dratara.Domain.Common;
using Dratara.Racs.Domain.MainModule.Entities;
using Dratara.Racs.Infrastructure.Data.EF.CodeFirst;

namespace Dratara.Infrastructure.VirtualController.Core
{
    /// <summary>
    /// The server's access data that the virtual controller decides by, held in memory.
    /// </summary>
    public class VirtualControllerDataCache
    {
        public static VirtualControllerDataCache Instance { get; } = new VirtualControllerDataCache();

        private IDictionary<int, AccessCredential> _credentials = new Dictionary<int, AccessCredential>();
        private IDictionary<int, List<AccessCredentialRights>> _credentialRightses = new Dictionary<int, List<AccessCredentialRights>>();
        private IList<AccessRights> _rights = new List<AccessRights>();
        private IList<Schedule> _schedules = new List<Schedule>();
        private IList<AccessRule> _rules = new List<AccessRule>();

        /// <summary>
        /// Reads everything anew from the data context; each rights gets its rules.
        /// </summary>
        public void Load(IRacsDataContext context)
        {
            // Rules and rights are read and joined before the lock, so the lock is held only while
            // the other sets are read and the fields are swapped.
            var rules = context.AccessRules.ToList();
            var rights = context.AccessRights.ToList();
            // Each rights gets a new list of the rules carrying its ID. A rule whose
            // AccessRightsID is null, or names no loaded rights, lands in no rights but is still
            // returned by GetRules.
            foreach (var accessRights in rights)
                accessRights.Rules = rules.Where(rule => rule.AccessRightsID == accessRights.ID).ToList();

            lock (this)
            {
                _credentials = context.AccessCredentials.ToDictionary(credential => credential.ID);
                // Credentials with no assigned rights get no key. For example, rows for
                // credentials 5, 5 and 8 give {5: two rights, 8: one}.
                _credentialRightses = context.AccessCredentialRightses.ToList().GroupBy(r => r.CredentialID).ToDictionary(g => g.Key, g => g.ToList());
                _rights = rights;
                _schedules = context.Schedules.ToList();
                _rules = rules;
            }
        }

        public IDictionary<int, AccessCredential> GetAccessCredentials() => _credentials;

        public IDictionary<int, List<AccessCredentialRights>> GetAccessCredentialRightses() => _credentialRightses;

        public IList<AccessRights> GetAccessRights() => _rights;

        public IList<Schedule> GetSchedules() => _schedules;

        public IList<AccessRule> GetRules() => _rules;
    }

    /// <summary>
    /// Sorts rules by what they name and whether they grant or deny.
    /// </summary>
    public class AccessRulesAnalyzer
    {
        private readonly IList<AccessRule> _rules;

        public AccessRulesAnalyzer(IEnumerable<AccessRule> rules)
        {
            _rules = rules.ToList();
        }

        public IList<AccessRule> GetPositiveRules(AccessRuleTarget target) =>
            _rules.Where(rule => rule.RuleTargetObjectID == (byte)target && rule.IsPositive()).ToList();

        /// <summary>
        /// Positive means any destination type other than Negative, so Complementary (2) rules come
        /// from GetPositiveRules.
        /// </summary>
        public IList<AccessRule> GetNegativeRules(AccessRuleTarget target) =>
            _rules.Where(rule => rule.RuleTargetObjectID == (byte)target && rule.IsNegative()).ToList();
    }
}
