/*
 * Defines EntryValue, a value type holding a property name, a unique id, a text value and a change
 * state, whose equality rests on the unique id alone. A helper splits an entity code into entity,
 * body and powertrain entries, and Or falls back to a second state when the first is Undefined.
 */
using System.Diagnostics;
using System.Linq;

namespace Posh.Core;

public static class EntryStateExtensions
{
	public static EntryState Or(this EntryState state, EntryState other)
	{
		if (state == EntryState.Undefined) return other;
		return state;
	}
}

public struct EntryValue : IEntryKey, IEquatable<IEntryKey>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly string _value;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly string _uniqueId;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly string _propertyName;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private EntryState _changeState = EntryState.Undefined;

	/// <summary>
	/// Noop has null strings. Since equality compares only UniqueId, IsDefault is true for any
	/// entry whose UniqueId is null.
	/// </summary>
	public static EntryValue Noop = new() { ChangeState = EntryState.Undefined };

	public EntryValue(string propertyName, string value, EntryState changeState = EntryState.Undefined)
		: this(propertyName, propertyName, value, changeState)
	{
	}

	public EntryValue(string propertyName, string uniqueId, string value, EntryState changeState = EntryState.Undefined)
	{
		PropertyName = propertyName;
		UniqueId = uniqueId;
		Value = value;
		ChangeState = changeState;
	}

	public readonly bool IsDefault => Equals(Noop);

	/// <inheritdoc />
	public string Value
	{
		get => _value;
		init => _value = value;
	}

	public string UniqueId
	{
		get => _uniqueId;
		init => _uniqueId = value;
	}

	public string PropertyName
	{
		get => _propertyName;
		init => _propertyName = value;
	}

	/// <summary>
	/// EntryValue is a struct, so setting ChangeState on a copy taken from a list leaves the stored
	/// entry unchanged.
	/// </summary>
	public EntryState ChangeState
	{
		get => _changeState;
		set => _changeState = value;
	}

	/// <summary>
	/// Two entries with the same UniqueId are equal even when their values or states differ.
	/// </summary>
	public readonly bool Equals(IEntryKey? other) => UniqueId == other?.UniqueId;

	public static IEnumerable<EntryValue> CreateEntriesFromEntityCode(string entityCode, EntryState state)
	{
		yield return new EntryValue("Entity", "Entity", entityCode, state);
		string[] parts = entityCode.Split(".");
		string? bodyCode = parts.FirstOrDefault(x => !x.Contains('/'));
		string? ptCode = parts.FirstOrDefault(x => x.Contains('/'));
		if (bodyCode is not null)
		{
			yield return new EntryValue("Body", "Body", bodyCode, state);
		}

		if (ptCode is not null)
		{
			yield return new EntryValue("Powertrain", "Powertrain", ptCode, state);
		}
	}
}
