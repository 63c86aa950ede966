/*
 * Declares tracked entries, each keyed by UniqueId and PropertyName and holding current and
 * original values, tooltips, a change state and an origin. IEntryKeyFinder resolves keys from
 * values once Load has supplied anchor columns. IEntryStateManager keeps a ValidationStates value
 * and a message per UniqueId.
 */
using Posh.Core.Entities;
using System;
using System.Collections.Generic;

namespace Posh
{
    /// <summary>
    /// IEquatable&lt;IEntryKey&gt; comes both directly and through IEntryKey, so one
    /// Equals(IEntryKey) implementation serves both.
    /// </summary>
    public interface IEntry : IEntryKey, IEquatable<IEntryKey>
    {
        string CurrentValue { get; set; }
        string OriginalValue { get; }
        HashSet<string> Tooltips { get; }

        EntryState ChangeState { get; set; }
        ChangeOrigins ChangeOrigin { get; set; }



    }
    public interface IEntryKey : IEquatable<IEntryKey>
    {
        string UniqueId { get; }
        string PropertyName { get; }
    }
    public interface IEntryKeyFinder
    {
        bool UsingStandardSet { get; set; }
        string GetUniqueIdFromOption(string value);
        IEntryKey GetEntryKey(string propertyName, string value);
        void Load(Data.IPofAnchorColumn[] columns);
    }
}

namespace Posh.Core.Entities
{
    public interface IEntryStateManager
    {
        string GetMessage(string UniqueId);
        ValidationStates GetState(string UniqueId);
        void Set(string UniqueId, ValidationStates state, string message);
        System.Collections.Concurrent.ConcurrentDictionary<string, ValidationStates> GetStates();
        void Clear();

    }
}
