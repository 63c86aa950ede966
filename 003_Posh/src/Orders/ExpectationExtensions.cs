/*
 * Registers the same expectations with a cache's evaluator and its processor; the processor keeps
 * only those with auto-apply entries.
 */
namespace Posh.Orders
{
    public static class ExpectationExtensions
    {
        public static void AddExpectations(this IOrdersDataCache cache, Expectation[] expectations)
        {
            cache.EntityEvaluator.AddItems(expectations);
            cache.EntityProcessor.AddItems(expectations);
        }
    }
}
