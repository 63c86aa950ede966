/*
 * Keeps only expectations that have auto-apply entries, ordered by rule action, and applies them
 * to an entity in passes. Each qualifying expectation is recorded and validated; when validation
 * fails, its auto-apply entries are written into the entity. Passes repeat until one makes no new
 * change, so values set by one rule can let other rules qualify or pass on a later pass.
 */
using Posh.Core.Entities;
using Serilog;

namespace Posh.Orders
{
    public class EntityProcessor
    {
        private readonly List<Expectation> autoApplyExpectations = new();

        private readonly ILogger log = Logging.ForContext("Rules.EntityProcessor");


        public void Clear() => autoApplyExpectations.Clear();

        public void AddItems(params Expectation[] expectations)
        {
            // Sorting happens per call, so expectations added over several calls are ordered only
            // within each batch.
            var uniqueAutoApplyExpectations =
                expectations.Where(x => x.HasAutoApplyEntries).OrderBy(x => x.RuleAction).ToArray();
            autoApplyExpectations.AddRange(uniqueAutoApplyExpectations);
        }

        public void AutoUpdateOrders(FeaturesCollection entries) => UpdateEntity(autoApplyExpectations, entries);

        public void UpdateEntity(IReadOnlyList<Expectation> expectations, FeaturesCollection entries)
        {
            // Capped at three passes, so rules that keep changing each other's entries cannot
            // repeat without end.
            for (var i = 0; i < 3; i++)
            {
                var changesMade = false;
                foreach (var expectation in expectations)
                {
                    if (expectation.MeetsAllQualifications(entries))
                    {
                        entries.QualifyingRules.Add(expectation.RuleID);

                        var outcome = expectation.Validate(entries);
                        entries.ActiveRules.Add(outcome);
                        if (!outcome.IsValid)
                        {
                            foreach (var vv in expectation.AutoApplyEntries)
                            {
                                var entry = entries.UpdateEntry(vv);
                                // A null from UpdateEntry means there is nothing to report, so the
                                // entry is skipped without logging.
                                if (entry == null)
                                    continue;

                                switch (entry.ChangeState)
                                {
                                    case EntryState.Updated:
                                    case EntryState.Invalid:
                                    case EntryState.Submitted:
                                        // An entry counts as a change only while its origin is not
                                        // NoticedOnly; setting it here stops the same entry from
                                        // forcing further passes on its own.
                                        if (entry.ChangeOrigin != ChangeOrigins.NoticedOnly)
                                        {
                                            changesMade = true;
                                            entry.ChangeOrigin = ChangeOrigins.NoticedOnly;
                                        }
                                        break;
                                }

                                log.Debug(
                                    "Accept: Rule({RuleID}) {state} {EntryName} to {Value} on ({order}){entity} Rule:{RuleName} ",
                                    expectation.RuleID, vv.ChangeState, entry.UniqueId, vv.Value, entries.OrderNumber,
                                    entries.EntityCode, expectation.ToString());
                            }
                        }
                        else
                            log.Verbose("Skip: Rule({RuleID}) {RuleName}",
                                expectation.RuleID, expectation.ToString());
                    }
                }

                if (!changesMade) break;
            }
        }
    }
}
