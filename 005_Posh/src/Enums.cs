namespace Posh
{
    /// <summary>
    /// The numeric values are explicit, so anything that stores them depends on them staying the
    /// same.
    /// </summary>
    public enum EntryState
    {
        Added = 0,
        Deleted = 1,
        Modified = 2,
        Unchanged = 3,
        NotSet = 4
    }
    /// <summary>
    /// The values are explicit and not in severity order: Error is 1 while Success is 99.
    /// </summary>
    public enum ValidationStates
    {
        Success = 99,
        Info = 98,
        Warn = 10,
        Error = 1,
        Audit_Not_In_Wbdo = 2,
        Audit_Not_In_Analyst = 3,
        Add = 11,
        Remove = 12,
        None = 0
    }

    /// <summary>
    /// Records which source caused an entry's change.
    /// </summary>
    public enum ChangeOrigins
    {
        User = 0,
        Rule = 1,
        Audit = 2,
        Default = 3,
        FastTurn = 4
    }
}
