/*
 * Maps option codes to the unique id of the anchor column that lists them, and builds entry keys
 * from property names. Load stores the columns and rebuilds the lookup, and changing
 * UsingStandardSet rebuilds it from either the standard or the non-standard columns. GetEntryKey
 * and GetUniqueIdFromOption consult the lookup and fall back to the value itself when a code is
 * unknown.
 */
using Posh.Core.Entities.Internal;
using Posh.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Posh;

public class EntryKeyFinder : IEntryKeyFinder
{
    private Dictionary<string, string> optionValueLookup = new(StringComparer.OrdinalIgnoreCase);
    private IPofAnchorColumn[] allAnchorColumns = Array.Empty<IPofAnchorColumn>();

    private bool usingStandardSet = true;
    public bool UsingStandardSet
    {
        get => usingStandardSet;
        set
        {
            // Rebuilds only on a real change; if set before Load, the rebuild works on the empty
            // column array.
            if (!(usingStandardSet == value))
            {
                usingStandardSet = value;
                PopulateOptionValueLookup();
            }
        }
    }

    public bool IsEmpty => optionValueLookup.IsNullOrEmpty();

    public EntryKeyFinder()
    {
    }

    public void Clear()
    {
        // Only the lookup is emptied; the stored columns remain, so a later Load or toggle of
        // UsingStandardSet fills it again.
        optionValueLookup?.Clear();
    }

    public void Load(IPofAnchorColumn[] columns)
    {
        allAnchorColumns = columns;
        PopulateOptionValueLookup();
    }

    public string GetUniqueIdFromOption(string value)
    {
        if (optionValueLookup.TryGetValue(value, out var uid))
            return uid;

        return value;
    }

    public IEntryKey GetEntryKey(string propertyName, string value)
    {
        // If it looks like it came from a standard query, we can look up the value in the optionValueLookup
        if (propertyName == "Options" || propertyName == string.Empty)
        {
            // Both "Options" and an empty property name count as option lookups; an unknown code
            // keeps its raw value as the key id.
            optionValueLookup.TryGetValue(value, out var uid);
            return new EntryKey(uid ?? value, "Options");
        }
        else
        {
            // Other properties use the property name for both parts of the key, so the value plays
            // no part, and a null name becomes empty.
            return new EntryKey(propertyName ?? string.Empty, propertyName ?? string.Empty);
        }
    }

    private void PopulateOptionValueLookup()
    {
        IPofAnchorColumn[] colsForLookupTable = Array.Empty<IPofAnchorColumn>();

        // Non-standard columns are used only when the standard set is off and at least one exists;
        // with UsingStandardSet false and all columns standard, the standard ones are still used.
        if (!UsingStandardSet && allAnchorColumns.Any(x => !x.IsStandard))
        {
            colsForLookupTable = allAnchorColumns
                                .Where(x => !x.IsStandard)
                                .ToArray();
        }
        else
        {
            colsForLookupTable = allAnchorColumns
                                .Where(x => x.IsStandard)
                                .ToArray();
        }

        // ToDictionary throws if two selected columns share an option code; keys compare
        // case-insensitively, as in the field initializer.
        this.optionValueLookup = colsForLookupTable
                                    .SelectMany(o => o.OptionCodes, (o, v) => new { value = v, uniqueId = o.UniqueId })
                                    .ToDictionary(x => x.value, y => y.uniqueId, StringComparer.OrdinalIgnoreCase);
    }

}
