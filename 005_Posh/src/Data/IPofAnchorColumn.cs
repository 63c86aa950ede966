namespace Posh.Data
{
    /// <summary>
    /// A column of the order grid that gathers a set of option codes under one UniqueId.
    /// </summary>
    public interface IPofAnchorColumn
    {
        string UniqueId { get; }
        string? Header { get; }
        bool IsStandard { get; }
        IEnumerable<string> OptionCodes { get; }
        int Index { get; }
    }
}
