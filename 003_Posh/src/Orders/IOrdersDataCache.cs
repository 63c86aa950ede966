namespace Posh.Orders
{
    /// <summary>
    /// Holds the evaluator and the processor that the expectations of the active vehicle are added
    /// to.
    /// </summary>
    public interface IOrdersDataCache
    {
        EntityEvaluator EntityEvaluator { get; }
        EntityProcessor EntityProcessor { get; }
    }
}
