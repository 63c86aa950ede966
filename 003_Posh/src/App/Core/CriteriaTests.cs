/*
 * Builds predicates that test an order's entry collection against a code string, chosen by
 * property name. One factory compares a single entry value for case-insensitive equality with the
 * code. The other checks whether the entry value occurs inside a code list. Each predicate
 * compares "found" with mustFindValue, so passing false turns an inclusion test into an exclusion
 * test. Each also hands back through entry the entry it inspected, or the first one that matched.
 */
using System.Text.RegularExpressions;

using Posh.Core;
using Posh.Core.Entities;
using Posh.Orders;
using Posh.Shared;
using Precision.Common;

namespace Posh.App.Core;

/// <summary>
/// A test of an order's entries against a comma list of codes; entry is the entry it looked at.
/// </summary>
public delegate bool TestDelegate(IEntryCollection entries, string code, bool mustFindValue, out IEntry entry);

public static class CriteriaTests
{
    /// <summary>
    /// Null or empty names fall back to "All", which scans every entry. An unknown name throws
    /// ApplicationException, so each newly testable property needs a case here and in
    /// GetTestDelegateForManyCodes.
    /// </summary>
    public static TestDelegate GetTestDelegateForOneCode(string propertyName) 
    {
        if (propertyName.IsNullOrEmpty()) propertyName = "All";
        return propertyName switch
        {
            "Body" => IsMatchBodyEqualsValue,
            "Paint" => IsMatchPaintEqualsValue,
            "Pep" => IsMatchPepEqualsValue,
            "Powertrain" => IsMatchPowertrainEqualsValue,
            "Trim" => IsMatchTrimEqualsValue,
            "Wheelbase" => IsMatchWheelbaseEqualsValue,
            "Options" => IsMatchOptionsEqualsValue,
            "Entity" => IsMatchEntityEqualsValue,
            "OrderNumber" => IsExpressionMatchOrderNumber,
            "All" => IsMatchAllEqualsValue,
            _ => throw new ApplicationException($"Doh! Developers forgot to add a delegate for {propertyName} in the {nameof(GetTestDelegateForOneCode)} method.")
        };
    }

    /// <summary>
    /// This uses the same names as the one-code factory, but each test searches the whole code
    /// string for the entry's value. For example, codes "AB,CD" with Paint "CD" passes when
    /// mustFindValue is true. The search is a plain substring check, not a split on commas.
    /// OrderNumber uses the regex test in both factories.
    /// </summary>
    public static TestDelegate GetTestDelegateForManyCodes(string propertyName) 
    {
        if (propertyName.IsNullOrEmpty()) propertyName = "All";
        return propertyName switch
        {
            "Body" => IsMatchCodeContainsBody,
            "Paint" => IsMatchCodeContainsPaint,
            "Pep" => IsMatchCodeContainsPep,
            "Powertrain" => IsMatchCodeContainsPowertrain,
            "Trim" => IsMatchCodeContainsTrim,
            "Wheelbase" => IsMatchCodeContainsWheelbase,
            "Options" => IsMatchCodeContainsOptions,
            "Entity" => IsMatchCodeContainsEntity,
            "OrderNumber" => IsExpressionMatchOrderNumber,
            "All" => IsMatchCodeContainsAll,
            _ => throw new ApplicationException($"Doh! Developers forgot to add a delegate for {propertyName} in the {nameof(GetTestDelegateForManyCodes)} method.")
        };
    }

    /// <summary>
    /// Passes every collection whatever the code. Callers that read entry must allow for null.
    /// </summary>
    public static bool AlwaysTrue(IEntryCollection entries, string code, bool mustFindValue, out IEntry entry)
    {
        entry = null;
        return true;
    }

    #region Exact match equals

    /// <summary>
    /// The entry is assigned before the test, so callers get it even when the test fails. For
    /// example, code "SUV" with Body "suv" gives true when mustFindValue is true and false when it
    /// is false.
    /// </summary>
    static bool IsMatchBodyEqualsValue(IEntryCollection entries, string code, bool mustFindValue, out IEntry entry)
    {
        entry = entries.Body;
        return TestValues(entry.CurrentValue, code, mustFindValue);
    }

    static bool IsMatchEntityEqualsValue(IEntryCollection entries, string code, bool mustFindValue, out IEntry entry)
    {
        entry = entries.EntityCode;
        return TestValues(entry.CurrentValue, code, mustFindValue);
    }

    /// <summary>
    /// The code is used as a regex pattern. A null order number returns mustFindValue. Otherwise
    /// the regex result is returned as is, with no inversion by mustFindValue.
    /// </summary>
    static bool IsExpressionMatchOrderNumber(IEntryCollection entries, string code, bool mustFindValue, out IEntry entry)
    {
        entry = entries.OrderNumber;
        if (entry.CurrentValue is null) return mustFindValue;
        return Regex.IsMatch(entry.CurrentValue, code);
    }

    static bool IsMatchPaintEqualsValue(IEntryCollection entries, string code, bool mustFindValue, out IEntry entry)
    {
        entry = entries.Paint;
        return TestValues(entry.CurrentValue, code, mustFindValue);
    }

    static bool IsMatchPepEqualsValue(IEntryCollection entries, string code, bool mustFindValue, out IEntry entry)
    {
        entry = entries.Pep;
        return TestValues(entry.CurrentValue, code, mustFindValue);
    }

    /// <summary>
    /// The stored powertrain value goes through TrimAfterPipe before the comparison.
    /// </summary>
    static bool IsMatchPowertrainEqualsValue(IEntryCollection entries, string code, bool mustFindValue, out IEntry entry)
    {
        entry = entries.Powertrain;
        return TestValues(entry.CurrentValue.TrimAfterPipe(), code, mustFindValue);
    }

    static bool IsMatchTrimEqualsValue(IEntryCollection entries, string code, bool mustFindValue, out IEntry entry)
    {
        entry = entries.Trim;
        return TestValues(entry.CurrentValue, code, mustFindValue);
    }

    static bool IsMatchWheelbaseEqualsValue(IEntryCollection entries, string code, bool mustFindValue, out IEntry entry)
    {
        entry = entries.Wheelbase;
        return TestValues(entry.CurrentValue, code, mustFindValue);
    }

    /// <summary>
    /// Takes the first option equal to the code, ignoring case. When none matches, entry is null
    /// and the result is true only if mustFindValue is false.
    /// </summary>
    static bool IsMatchOptionsEqualsValue(IEntryCollection entries, string code, bool mustFindValue, out IEntry entry)
    {
        entry = entries.Options.FirstOrDefault(x => code.Equals(x.CurrentValue, StringComparison.OrdinalIgnoreCase));
        return (entry is not null) == mustFindValue;
    }

    /// <summary>
    /// Searches every entry in the collection, not one named property.
    /// </summary>
    static bool IsMatchAllEqualsValue(IEntryCollection entries, string code, bool mustFindValue, out IEntry entry)
    {
        entry = entries.FirstOrDefault(x => code.Equals(x.CurrentValue, StringComparison.OrdinalIgnoreCase));
        return (entry is not null) == mustFindValue;
    }

    /// <summary>
    /// The value may be null, which just counts as unequal. With mustFindValue false, a null value
    /// therefore passes.
    /// </summary>
    static bool TestValues(string value, string code, bool mustFindValue)
    {
        return code.Equals(value, StringComparison.OrdinalIgnoreCase) == mustFindValue;
    }

    #endregion

    #region Code contains

    static bool IsMatchCodeContainsBody(IEntryCollection entries, string code, bool mustFindValue, out IEntry entry)
    {
        entry = entries.Body;
        return TestContains(entry.CurrentValue, code, mustFindValue);
    }

    static bool IsMatchCodeContainsEntity(IEntryCollection entries, string code, bool mustFindValue, out IEntry entry)
    {
        entry = entries.EntityCode;
        return TestContains(entry.CurrentValue, code, mustFindValue);
    }

    static bool IsMatchCodeContainsPaint(IEntryCollection entries, string code, bool mustFindValue, out IEntry entry)
    {
        entry = entries.Paint;
        return TestContains(entry.CurrentValue, code, mustFindValue);
    }

    static bool IsMatchCodeContainsPep(IEntryCollection entries, string code, bool mustFindValue, out IEntry entry)
    {
        entry = entries.Pep;
        return TestContains(entry.CurrentValue, code, mustFindValue);
    }

    static bool IsMatchCodeContainsPowertrain(IEntryCollection entries, string code, bool mustFindValue, out IEntry entry)
    {
        entry = entries.Powertrain;
        return TestContains(entry.CurrentValue.TrimAfterPipe(), code, mustFindValue);
    }

    static bool IsMatchCodeContainsTrim(IEntryCollection entries, string code, bool mustFindValue, out IEntry entry)
    {
        entry = entries.Trim;
        return TestContains(entry.CurrentValue, code, mustFindValue);
    }

    static bool IsMatchCodeContainsWheelbase(IEntryCollection entries, string code, bool mustFindValue, out IEntry entry)
    {
        entry = entries.Wheelbase;
        return TestContains(entry.CurrentValue, code, mustFindValue);
    }

    /// <summary>
    /// Empty option values are skipped because an empty string is contained in any code list. For
    /// example, codes "ABC,XYZ" with option "XYZ" finds that option.
    /// </summary>
    static bool IsMatchCodeContainsOptions(IEntryCollection entries, string codes, bool mustFindValue, out IEntry entry)
    {
        var foundOptions = entries.Options.Where(x => x.CurrentValue.IsNotNullOrEmpty() && codes.Contains(x.CurrentValue, StringComparison.OrdinalIgnoreCase)).ToArray();
        entry = foundOptions.FirstOrDefault();
        return (entry is not null) == mustFindValue;
    }

    static bool IsMatchCodeContainsAll(IEntryCollection entries, string codes, bool mustFindValue, out IEntry entry)
    {
        entry = entries.Where(x => x.CurrentValue.IsNotNullOrEmpty() && codes.Contains(x.CurrentValue, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        return (entry is not null) == mustFindValue;
    }

    /// <summary>
    /// An empty code list passes everything. An empty value fails only when mustFindValue is true.
    /// For example, codes "R1,R2", value "R2" and mustFindValue false gives true == false, so the
    /// order is excluded.
    /// </summary>
    static bool TestContains(string value, string code, bool mustFindValue)
    {
        if (code.IsNullOrEmpty()) { return true; }
        if (value.IsNullOrEmpty()) 
        { 
            if (mustFindValue) return false; 
            return true; 
        }
        return code.Contains(value, StringComparison.OrdinalIgnoreCase) == mustFindValue;
    }

    #endregion
}
