/*
 * Expands each entry whose value contains commas into one entry per piece, keeping its property
 * name and change state. Other entries, including null values, pass through unchanged.
 */
using Posh.Core;

namespace Posh.Vin;

public static class VinConverterExtensions 
{
	public static IEnumerable<EntryValue> SplitEntryValues(this IEnumerable<EntryValue> entries) 
	{
		foreach (var entry in entries) 
		{ 
			if (entry.Value?.Contains(',') ?? false) 
			{ 
				foreach (var option in entry.Value.Split(',')) 
				{ 
					yield return new EntryValue(entry.PropertyName, option, entry.ChangeState); 
				} 
			} 
			else 
			{ 
				yield return entry; 
			} 
		}
	}
}
