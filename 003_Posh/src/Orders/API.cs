namespace Posh.Orders;

/// <summary>
/// The order API's names for things, turned into the codes the program shows.
/// </summary>
public static class API
{
    private static readonly Dictionary<string, string> auditStatuses = new(StringComparer.OrdinalIgnoreCase)
    {
        ["PENDING"] = "PEND",
        ["PASSED"] = "PASS",
        ["PASSED_WITH_WARNINGS"] = "*PASS*",
        ["FAILED"] = "FAIL",
        ["ERROR"] = "ERR",
        ["CANCELLED"] = "CANCELED"
    };

    /// <summary>
    /// An audit status as the order form's Progress code, e.g. "PASSED" gives "PASS"; a code the
    /// API already sends as the program knows it is kept.
    /// </summary>
    public static string Convert(string auditStatus)
        => auditStatus is not null && auditStatuses.TryGetValue(auditStatus, out var code) ? code : auditStatus;
}
