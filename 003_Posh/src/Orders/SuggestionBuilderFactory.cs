using System.Collections.Generic;
using System.Linq;

using Posh.Messages;
using Posh.Data;
using Posh.Shared;
using Posh.FastTurns;
using Posh.Core.Entities;
using Posh.Core;

using Serilog;

namespace Posh.Orders
{
    public class SuggestionBuilderFactory
    {
        readonly ILogger log = Logging.ForContext("SuggestionBuilderFactory");

        private readonly IFastTurn[] _allFastTurns;
        private readonly string _fastTurnPeriod;
        private readonly EntityProcessor _entityProcessor;

        public SuggestionBuilderFactory(string fastTurnPeriod, IFastTurn[] allFastTurns, EntityProcessor entityProcessor, Expectation[] expectations)
        {
            _fastTurnPeriod = fastTurnPeriod;
            // Filtering happens once here, so figures that break a rule are never offered for any
            // column.
            _allFastTurns = SelectOnlyValidFastTurns(allFastTurns.ToList(), expectations, log).ToArray();
            _entityProcessor = entityProcessor;

        }

        /// <summary>
        /// Takes the fastTurns and applies the expectations to get only those that are valid
        /// </summary>
        public static IEnumerable<IFastTurn> SelectOnlyValidFastTurns(List<IFastTurn> fastTurns, Expectation[] expectations, ILogger log = null)
        {

            // remove warnings 
            var errorExpectations = expectations.Where(x => x.Enabled && !x.IsWarning && !x.HasAutoApplyEntries && !x.Qualifications.Any(c => c.PropertyName == "Options") && x.Criteria.PropertyName != "Options")
                                                .ToArray();

            foreach (var fastTurn in fastTurns)
            {

                // Ignore Options category 
                if (fastTurn.SubCategory == "Options")
                {
                    // this is not a viable option to set, so skip it
                    continue;
                }

                // A figure without a category code has no value to assign to an order.
                if (fastTurn.CategoryCode.IsNullOrEmpty())
                {
                    // this is not a viable option to set, so skip it
                    continue;
                }

                // A figure naming a subcategory but lacking its code cannot set that feature, so
                // it is skipped.
                if (fastTurn.SubCategory.IsNotNullOrEmpty() && fastTurn.SubCategoryCode.IsNullOrEmpty())
                {
                    // this is not a viable option to set, so skip it
                    continue;
                }
                // add FastTurn features to a feature collection in order to check Expectations
                var features = ConvertToFeatureCollection(fastTurn);

                // The first violated rule is logged and the figure dropped; one failing rule is
                // enough.
                if (IsExpectationViolated(features, errorExpectations, out var x))
                {
                    // The FastTurn has violated and expectation
                    log?.Verbose("Exclude FastTurn ({cat}:{sub}) bcz of Rule({id}){str}", fastTurn.CategoryCode, fastTurn.SubCategoryCode, x.RuleID, x.RuleDesc);
                    continue;
                }

                yield return fastTurn;
            }
        }

        public static FeaturesCollection ConvertToFeatureCollection(IFastTurn fastTurn)
        {
            var fc = new FeaturesCollection();
            fc[fastTurn.Category].CurrentValue = fastTurn.CategoryCode;
            // The subcategory feature is added only when a subcategory is named, so body-only
            // figures test just one feature.
            if (fastTurn.SubCategory.IsNotNullOrEmpty()) fc[fastTurn.SubCategory].CurrentValue = fastTurn.SubCategoryCode;

            return fc;
        }

        public static bool IsExpectationViolated(FeaturesCollection features, Expectation[] expectations, out Expectation failedOn)
        {
            failedOn = null;
            // No rules means nothing can be violated.
            if (expectations.Length == 0) return false;

            // this only strongly works to find a designated of pass or fail. If you have multiple Expectations that may qualify
            // and has a warning that may or may not apply, this process will find an error, even thought on of the expectations that
            // qualifed may be a warning
            foreach (var expectation in expectations)
            {
                // A rule whose qualifications do not match these features does not apply and
                // cannot fail.
                if (!expectation.MeetsAllQualifications(features))
                {
                    continue;
                }

                if (!expectation.Criteria.IsValid(features, out var _))
                {
                    failedOn = expectation;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Counts orders, not entries: an order with several matching entries adds one.
        /// </summary>
        public static int GetSuggestionCount(IEntity[] orders, EntryValue[] filters)
        {
            int count = 0;
            foreach (var order in orders)
            {
                if (order.Entries.HasMatchingEntries(filters))
                {
                    count++;
                }
            }

            return count;
        }

        public void CreateSuggestionsAndUpdatePofOrder(string[] columnNames, PofOrderRow[] orders)
        {
            foreach (var propertyName in columnNames)
            {
                // Each column gets its own tracker, committed and announced in finally even if
                // suggesting throws.
                var tracker = orders.TrackChanges();
                try
                {
                    var fastTurns = GetFastTurnsByCategory(propertyName);

                    // While any order lacks a body, only bodies are suggested and later columns
                    // are skipped, since other values are grouped by body or Pep.
                    if (propertyName == "Body" && orders.Any(x => x.Body.IsNullOrEmpty()))
                    {
                        CreateSuggestions("Body", "Body", orders, fastTurns);
                        break;
                    }

                    // Pep is grouped by body; every other column is grouped by Pep.
                    var groupBy = propertyName == "Pep" ? "Body" : "Pep";
                    CreateSuggestions(groupBy, propertyName, orders, fastTurns);
                }
                finally
                {
                    tracker.CommitChangesAndSendMessage();
                }
            }
        }

        private IFastTurn[] GetFastTurnsByCategory(string propertyName)
        {
            if (propertyName == "Body")
            {
                // Family keys join period, level and grouping with '+', e.g. period "P1" gives
                // "P1+Summary+Body".
                var family = $"{_fastTurnPeriod}+{"Summary"}+{"Body"}";
                return _allFastTurns.Where(x => x.Family == family).ToArray();
            }
            else if (propertyName == "Pep")
            {
                var family = $"{_fastTurnPeriod}+{"Detail"}+{"Body"}";
                return _allFastTurns.Where(x => x.Family == family && x.SubCategory == propertyName).ToArray();
            }
            else
            {
                var family = $"{_fastTurnPeriod}+{"Detail"}+{"Pep"}";
                return _allFastTurns.Where(x => x.Family == family && x.SubCategory == propertyName).ToArray();
            }
        }

        private void CreateSuggestions(string groupBy, string propertyName, PofOrderRow[] orders, IFastTurn[] fastTurns)
        {

            // An order is a target only when the column is still empty, and for non-body columns
            // only once its body is set.
            var groupedByPep = (from order in orders
                                // only grab orders where the body has been assigned if word on pep
                                where (propertyName == "Body" || order.Body.IsNotNullOrEmpty()) && order.Features[propertyName].CurrentValue.IsNullOrEmpty()
                                group order by order.Features[groupBy].CurrentValue).ToArray();

            IFastTurn[] filteredHistory;
            foreach (var group in groupedByPep)
            {
                // 1. FILTER FastTurns

                string categoryCode = group.Key;
                // Orders with no grouping value draw on all figures of the column instead of a
                // filtered subset.
                if (categoryCode.IsNullOrEmpty()) filteredHistory = fastTurns;
                else
                {
                    // filter by Pep
                    filteredHistory = fastTurns.Where(ft => ft.CategoryCode == categoryCode).ToArray();
                }

                // A group with no matching figures is left unchanged.
                if (filteredHistory.Length == 0)
                {
                    continue;
                }

                // CreateSuggestion currently knows how to deal with a Body as the CategorySelector and a Pep as the SubCategoryQuantityCollectionSelector

                // STEP 2: create suggestions based on FastTurns

                var target = group.ToArray();
                // Suggestion counts are expected to add up to no more than the group size, since
                // UpdateOrders indexes the group by a running position.
                var suggestions = SuggestionCalculator.CreateSuggestions(target.Length, filteredHistory);

                // STEP 3: update the orders based on Suggestions
                // All the orders were subjec to the Suggestion
                UpdateOrders(target, suggestions);

            }
        }

        /// <summary>
        /// Hands out suggestions in order: with counts 2 and 1, orders 0 and 1 get the first value
        /// and order 2 the second.
        /// </summary>
        private void UpdateOrders(PofOrderRow[] orders, SuggestionCalculator.Suggestion[] suggestions)
        {
            int i = 0;
            foreach (var suggestion in suggestions)
            {
                for (int j = 0; j < suggestion.Count; j++)
                {
                    orders[i].Features[suggestion.PropertyName].CurrentValue = suggestion.PropertyValue;  // this value will be applied because the override of the collection Indexer get without going through the EntityProcessor

                    // TO SIMPLIFY THIS I COULD set the new values last and only have it get updated once by using the Indexer with the 
                    // the autocommit as true. That would cause the EntityProcessor to process all of the updates
                    // HOWEVER, this works fine, and it's not much to type, so this can be done without refactoring
                    orders[i].Features[suggestion.PropertyName].ChangeOrigin = ChangeOrigins.UI;
                    _entityProcessor?.AutoUpdateOrders(orders[i].Features); // calls the AutoApply expectation for each Suggested features
                    i++;
                }
            }
        }
    }
}
