/*
 * Holds a list of expectations and, for a given entity, records the rule ID and validation outcome
 * of each expectation whose qualifications the entity meets.
 */
using Posh.Core.Entities;
using Serilog;

namespace Posh.Orders;

public class EntityEvaluator
{
    private readonly List<Expectation> expectations = new();

    
    public void Clear() => expectations.Clear();

    /// <summary>
    /// Appends without removing duplicates, so an expectation added twice is evaluated and recorded
    /// twice.
    /// </summary>
    public void AddItems(params Expectation[] expectations)
    {
        this.expectations.AddRange(expectations);
    }

    public void EvaluateOrders(FeaturesCollection entity)
    {
        foreach (var expectation in expectations)
        {
            if (expectation.MeetsAllQualifications(entity))
            {
                entity.QualifyingRules.Add(expectation.RuleID);

                var outcome = expectation.Validate(entity);
                entity.ActiveRules.Add(outcome);
            }
         
        }
    }
}
