/*
 * Converts VINDetail records to and from flat EntryValue lists. WithColumnMaps stores VIN details
 * and builds a set mapping option values to their column names. UpdateVin uses that set to place
 * option entries back into columns and joins the values it cannot place into Extra. The static
 * ToEntries flattens VINDetails into entries, splits comma-separated values and drops empty ones.
 * The instance ToEntries needs WithColumnMaps first.
 */
using Posh.App.Core;
using Posh.Core;
using Posh.Data;
using Posh.FastTurns;
using Posh.Shared;
using Posh.Vin;
using Precision.Common;

namespace Posh.Vin;

public class VinConverter
{
    /// <summary>
    /// Equality and hash use only Value, so a set holds one map per distinct value. HashSet keeps
    /// the first one added. For example, if "X1" appears in Option1 of the first VIN and in
    /// Package2 of a later one, only Option1 is kept.
    /// </summary>
    public readonly struct TemplateValueMap
    {
        public readonly string PropertyName;
        public readonly string Value;

        public TemplateValueMap(string propertyName, string value)
        {
            PropertyName = propertyName;
            // Null becomes empty, so Value is never null. All empty columns share one map whose
            // Value is the empty string.
            Value = value ?? string.Empty;
        }

        public override int GetHashCode() => Value.GetHashCode();

        public override bool Equals(object? obj) => obj is TemplateValueMap other && other.Value == Value;

        public static HashSet<TemplateValueMap> CreateHashSet(VINDetail[] vinDetails)
        {
            return vinDetails.SelectMany(x => CreateOptionCodesToColumnPair(x))
                             .Where(x => x.Value is not null)
                             .ToHashSet();
        }

        /// <summary>
        /// Yields the fixed option columns in this order, then one map per comma piece of Extra,
        /// each tagged Extra. For example, "A,B" yields two maps.
        /// </summary>
        public static IEnumerable<TemplateValueMap> CreateOptionCodesToColumnPair(VINDetail vin)
        {
            yield return new TemplateValueMap(nameof(vin.Navigation), vin.Navigation);
            yield return new TemplateValueMap(nameof(vin.Axle), vin.Axle);
            yield return new TemplateValueMap(nameof(vin.Emission), vin.Emission);
            yield return new TemplateValueMap(nameof(vin.Option1), vin.Option1);
            yield return new TemplateValueMap(nameof(vin.Option2), vin.Option2);
            yield return new TemplateValueMap(nameof(vin.Option3), vin.Option3);
            yield return new TemplateValueMap(nameof(vin.Package1), vin.Package1);
            yield return new TemplateValueMap(nameof(vin.Package2), vin.Package2);
            yield return new TemplateValueMap(nameof(vin.Package3), vin.Package3);
            yield return new TemplateValueMap(nameof(vin.Roof), vin.Roof);
            yield return new TemplateValueMap(nameof(vin.Tow), vin.Tow);
            yield return new TemplateValueMap(nameof(vin.Wheels), vin.Wheels);
            if (vin.Extra is null) { yield break; }
            foreach (var code in vin.Extra.Split(','))
            {
                yield return new TemplateValueMap(nameof(vin.Extra), code);
            }
        }
    }

    /// <summary>
    /// Null until WithColumnMaps runs, and the instance ToEntries checks for that. Until then the
    /// map set is empty.
    /// </summary>
    VINDetail[]? vins = null;
    HashSet<TemplateValueMap> valueToPropertyNameMap = new();

    /// <summary>
    /// Replaces both the stored VINs and the map set, and returns this instance for chaining.
    /// </summary>
    public VinConverter WithColumnMaps(VINDetail[] vinDetails)
    {
        vins = vinDetails;
        valueToPropertyNameMap = TemplateValueMap.CreateHashSet(vinDetails);
        return this;
    }

    /// <summary>
    /// A non-Options entry first tries its own property. Options entries, and entries that property
    /// update rejects, try the option columns through the map set. Any non-empty value still
    /// unplaced goes into Extra.
    /// </summary>
    public VINDetail UpdateVin(VINDetail vin, EntryValueCollection entity)
    {
        var extra = new List<string>();
        var properties = entity.EntryValues;
        foreach (var entry in properties)
        {
            if (entry.PropertyName != "Options")
            {
                if (vin.TryUpdateProperty(entry)) { continue; }
            }
            if (!vin.TryUpdateOptionProperty(entry, valueToPropertyNameMap)) { if (entry.Value.IsNotNullOrEmpty()) extra.Add(entry.Value); }
        }
        // Uses GarlavexOrderRefId, not the temporary id.
        vin.VIN = entity.GarlavexOrderRefId;
        // Extra is overwritten rather than appended to, and it becomes empty when nothing was left
        // unplaced.
        vin.Extra = string.Join(',', extra);
        return vin;
    }

    public IEnumerable<EntryValue> ToEntries()
    {
        if (vins is null) { throw new InvalidOperationException("WithColumnMaps must be set before calling ToEntries"); }

        // Flattens every stored VIN with state Added.
        return ToEntries(vins, EntryState.Added).SelectMany(x => x);
    }

    public static IEnumerable<EntryValue[]> ToEntries(IEnumerable<VINDetail> vins, EntryState state)
    {
        foreach (var v in vins)
        {
            // Each VIN becomes one array. Comma-separated values become one entry each, and empty
            // values are dropped.
            yield return ToEntries(v, state).SplitEntryValues().Where(x => x.Value.IsNotNullOrEmpty()).ToArray();
        }
    }

    public static IEnumerable<EntryValue> ToEntries(VINDetail vin, EntryState state)
    {
        // Because this is an iterator, the check and its exception happen on the first MoveNext,
        // not when the method is called.
        if (state is not EntryState.Deleted and not EntryState.Added)
        {
            throw new ArgumentException("EntryState must be Added or Deleted");
        }

        // Status and ModelYear are built without a state argument, so they take EntryValue's
        // default state.
        yield return new EntryValue(nameof(vin.Status), vin.Status);
        yield return new EntryValue(nameof(vin.ModelYear), vin.ModelYear.ToString());
        yield return new EntryValue(nameof(vin.Body), vin.Body, state);
        yield return new EntryValue(nameof(vin.Entity), vin.Entity, state);
        yield return new EntryValue(nameof(vin.Pep), vin.Pep, state);
        // Joins Body and Pep with a dash. For example, "B1" and "P2" give "B1-P2". Even two nulls
        // give "-", so the empty filter never drops this entry.
        yield return new EntryValue("BodyPep", vin.Body + '-' + vin.Pep, state);

        yield return new EntryValue(nameof(vin.Powertrain), vin.Powertrain, state);
        yield return new EntryValue(nameof(vin.Paint), vin.Paint, state);
        yield return new EntryValue(nameof(vin.Trim), vin.Trim, state);
        yield return new EntryValue(nameof(vin.Wheelbase), vin.Wheelbase, state);

        // Option columns share the property "Options" and also carry their column name. This list
        // also includes Tires and Extra.
        yield return new EntryValue("Options", nameof(vin.Navigation), vin.Navigation, state);
        yield return new EntryValue("Options", nameof(vin.Axle), vin.Axle, state);
        yield return new EntryValue("Options", nameof(vin.Emission), vin.Emission, state);
        yield return new EntryValue("Options", nameof(vin.Option1), vin.Option1, state);
        yield return new EntryValue("Options", nameof(vin.Option2), vin.Option2, state);
        yield return new EntryValue("Options", nameof(vin.Option3), vin.Option3, state);
        yield return new EntryValue("Options", nameof(vin.Package1), vin.Package1, state);
        yield return new EntryValue("Options", nameof(vin.Package2), vin.Package2, state);
        yield return new EntryValue("Options", nameof(vin.Package3), vin.Package3, state);
        yield return new EntryValue("Options", nameof(vin.Roof), vin.Roof, state);
        yield return new EntryValue("Options", nameof(vin.Tow), vin.Tow, state);
        yield return new EntryValue("Options", nameof(vin.Wheels), vin.Wheels, state);
        yield return new EntryValue("Options", nameof(vin.Tires), vin.Tires, state);
        yield return new EntryValue("Options", nameof(vin.Extra), vin.Extra, state);
    }
}
