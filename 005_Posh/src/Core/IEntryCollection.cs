using System.Collections.Generic;

namespace Posh.Core.Entities
{
    /// <summary>
    /// An order's entries: the named ones, the options, and all of them when enumerated.
    /// </summary>
    public interface IEntryCollection : IEnumerable<IEntry>
    {
        IEntry Body { get; }
        IEntry EntityCode { get; }
        IEntry OrderNumber { get; }
        IEntry Paint { get; }
        IEntry Pep { get; }
        IEntry Powertrain { get; }
        IEntry Trim { get; }
        IEntry Wheelbase { get; }
        IEnumerable<IEntry> Options { get; }

        /// <summary>
        /// Every entry that holds a value, as an EntryValue marked with the given state.
        /// </summary>
        IEnumerable<EntryValue> GetChanges(EntryState withState);

        /// <summary>
        /// True when each value's entry holds that value, ignoring case.
        /// </summary>
        bool HasMatchingEntries(EntryValue[] values);
    }
}
