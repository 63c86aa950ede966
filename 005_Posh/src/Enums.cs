namespace Posh
{
    /// <summary>
    /// Flags: Removed carries the Deleted bit, so HasFlag(Deleted) also holds for removed entries.
    /// None, NoState and Undefined are the empty state; Default counts as Added.
    /// </summary>
    [Flags]
    public enum EntryState
    {
        Added = 1,
        Deleted = 2,
        Modified = 4,
        Unchanged = 8,
        NotSet = 16,
        None = 0,
        Undefined = None,
        NoState = None,
        Default = Added,
        Removed = Deleted | 32,
        Updated = 64,
        Applied = 128,
        Created = 256,
        InUse = 512,
        Invalid = 1024,
        ReadOnly = 2048,
        Required = 4096,
        Submitted = 8192,
        Valid = 16384,
        MANUAL = 32768,
        All = 65536
    }
    /// <summary>
    /// The values are explicit and not in severity order: Error is 1 while Success is 99. The
    /// upper-case names and Valid, Warning, AutoApply, Initial are the names other parts use for
    /// the same states.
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
        None = 0,
        Initial = None,
        Valid = Success,
        RULE_SUCCESS = Success,
        Warning = Warn,
        COMPLIANCE_WARN = Warn,
        RULE_ERROR = Error,
        COMPLIANCE_ERROR = Error,
        EXTERNAL_RESPONSE = Info,
        AutoApply = Add,
        PROPOSED_ADD = Add,
        PROPOSED_REMOVE = Remove,
        ORDER_ONLY = Audit_Not_In_Wbdo,
        OnlyInWbdo = Audit_Not_In_Analyst,
        Missing = 4,
        PENDING = 5,
        ORDER_DATA_MISMATCH = 6,
        AutoApplyFailed = 13,
        Compliant = 97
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
        FastTurn = 4,
        CleanOrder = 5,
        NoticedOnly = 6,
        Operator = 7,
        UI = 8
    }

    /// <summary>
    /// Where orders are loaded from. Analyst, Wbdo and Ev are the other version's names.
    /// </summary>
    [Flags]
    public enum OrderSources
    {
        None = 0,
        AnalystOrders = 1,
        WbdoOrders = 2,
        EV = 4,
        LocalDb = 8,
        Pending = 16,
        Analyst = AnalystOrders,
        Wbdo = WbdoOrders,
        Ev = EV
    }

    /// <summary>
    /// Which orders a load asks for; sent to the order API as its number. Regular and Order are the
    /// other version's names: together they ask for the scheduled and locked orders.
    /// </summary>
    [Flags]
    public enum OrderScopes
    {
        None = 0,
        Unscheduled = 1,
        Scheduled = 2,
        Locked = 4,
        Ownership = 8,
        Regular = Scheduled,
        Order = Locked
    }

    /// <summary>
    /// The state of an order on the dealer's proposal; its name is the fast-turn value that
    /// proposed orders count in.
    /// </summary>
    public enum DealerProposalStatus
    {
        Proposed
    }

    /// <summary>
    /// The fast-turn values that orders change (NotifyFastTurnOrdersChangedMessage.FastTurnProperty
    /// by name).
    /// </summary>
    public enum FastTurnProperty
    {
        Proposed
    }
}
