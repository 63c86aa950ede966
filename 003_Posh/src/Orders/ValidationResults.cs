namespace Posh.Orders;

/// <summary>
/// A feature's audit result (from the order API) and rule result (from the expectations), with
/// the tooltips both leave on it.
/// </summary>
public class ValidationResults
{
    public Outcome AuditResults { get; set; } = new();
    public Outcome RuleResults { get; set; } = new();

    public ValidationStates AuditState
    {
        get => AuditResults.State;
        set => AuditResults.State = value;
    }

    public ValidationStates RuleState
    {
        get => RuleResults.State;
        set => RuleResults.State = value;
    }

    public HashSet<string> Tooltips { get; } = new();
}
