/*
 * Identifies an entry by a unique id plus a property name that defaults to the id; equality and
 * hashing use only the id, so keys differing only in property name match.
 */
using System;

namespace Posh.Core.Entities.Internal;

public class EntryKey : IEntryKey, IEquatable<IEntryKey>
{
	public EntryKey(string uniqueId, string propertyName = null)
	{
		UniqueId = uniqueId;
		PropertyName = propertyName ?? uniqueId;
	}

	public string UniqueId { get; init; }

	public string PropertyName { get; init; }

	public override bool Equals(object obj)
	{
		return Equals(obj as IEntryKey);
	}

	public bool Equals(IEntryKey other)
	{
		// A null other yields null, so it counts as equal only when this key's UniqueId is also
		// null.
		return ((other != null) ? other.UniqueId : null) == UniqueId;
	}

	public override int GetHashCode()
	{
		return UniqueId.GetHashCode();
	}

	public override string ToString()
	{
		return "[" + UniqueId + "]:" + PropertyName;
	}
}
