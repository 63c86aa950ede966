/*
 * Describes one test against an entry collection: a property name, whether a value must or must
 * not be found, and a set of codes. The constructor drops empty codes, joins the rest with commas
 * and picks a test delegate by how many codes remain. IsMet hands that joined string and
 * MustFindValue to the delegate.
 */
using Posh.App.Core;
using Posh.Core.Entities;
using System;
using System.Linq;

namespace Posh;

public readonly struct Condition
{
	private readonly string[] _codes;
	private readonly string allCodes;

    public readonly string PropertyName;
	public readonly bool MustFindValue;
    private readonly TestDelegate TestDelegate;

    public Condition(string propertyName, bool mustFindValue, params string[] codes)
	{
        PropertyName = propertyName;
		MustFindValue = mustFindValue;
		// A null codes array counts as empty, and null or empty codes are removed before the count
		// that chooses the delegate.
		_codes = (codes ?? Array.Empty<string>()).Where(x => x.IsNotNullOrEmpty()).ToArray();
		allCodes = _codes.StringJoin(",");

        if (_codes.Length == 1)
           TestDelegate = CriteriaTests.GetTestDelegateForOneCode(propertyName);
        else if (_codes.Length > 1)
            TestDelegate = CriteriaTests.GetTestDelegateForManyCodes(propertyName);
        else 
            TestDelegate = CriteriaTests.AlwaysTrue;
	}

	public string Explaination
        {
            get
            {
                // With no codes the explanation is empty.
                if (!_codes.Any()) return string.Empty;

                string prop = PropertyName.IsNullOrEmpty() ? " any property " : PropertyName;
                string should = MustFindValue ? "must" : "cannot";
                string singleOrMultiple = _codes.Length == 1 ? "equal" : "be";
                // For codes A, B, C this gives "A, B or C"; a single code is used as is.
                string values = _codes.Length == 1 ? _codes.First() : string.Join(", ", _codes[..^1]) + " or " + _codes[^1];

                return $"{prop} {should} {singleOrMultiple} {values}";
        }
		}

	public override string ToString() => $"{PropertyName ?? "Any"} {(MustFindValue ? "=" : "!-")} {_codes.StringJoin(" or ") ?? "Nothing"}";

	public bool IsMet(IEntryCollection entries)
		=> TestDelegate(entries, allCodes, MustFindValue, out var _);

	public bool IsMet(IEntryCollection entries, out IEntry entry)
		=> TestDelegate(entries, allCodes, MustFindValue, out entry);
}
