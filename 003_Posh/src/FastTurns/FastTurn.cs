/*
 * Adds unit fields to the stored row that raise PropertyChanged when they change, and setting a
 * dealer-side unit also raises a change for DealerInventoryTotal. TrySetValue sets any writable
 * property by name through reflection, converting the value to the property's type. The
 * interface's Calculator is kept as this program's calculation type.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FastTurns.Shared;
using Newtonsoft.Json;
using Posh.Data;
using Posh.FastTurns.Services;

namespace Posh.FastTurns;

/// <summary>
/// A loaded fast-turn row. Its inventory totals add the units scheduled, adjusted and proposed to
/// the stored stock and in-transit units.
/// </summary>
public class FastTurn : FastTurnEntity, IFastTurn, IFastTurnMutableItem
{
    private int proposed;
    private int suggested;
    private int modifyer;
    private short dealerInventoryAdjustment;
    private short dealerInventoryScheduled;
    private short marketAreaInventoryAdjustment;
    private short regionInventoryAdjustment;

    public event PropertyChangedEventHandler? PropertyChanged;

    [JsonIgnore]
    public IFastTurnCalculation Calculator { get; set; }

    global::FastTurns.Shared.IFastTurnCalculation IFastTurnBase.Calculator
    {
        get => Calculator;
        // A value of another calculation type makes this cast throw InvalidCastException; null
        // passes through.
        set => Calculator = (IFastTurnCalculation)value;
    }

    /// <summary>
    /// Virtual, so a border row can return its precomputed sum. For example, 10 in stock, 2 in
    /// transit, 1 scheduled, 0 adjusted and 3 proposed give 16. Proposed is an int, so the sum is
    /// an int and the cast to short wraps above 32767 in an unchecked context.
    /// </summary>
    public virtual short DealerInventoryTotal =>
        (short)(DealerInventoryVolume + DealerInventoryInTransit + DealerInventoryScheduled + DealerInventoryAdjustment + Proposed);

    /// <summary>
    /// Proposed units count only toward the dealer total, not the market-area or region totals.
    /// </summary>
    public short MarketAreaInventoryTotal => (short)(MarketAreaInventoryVolume + MarketAreaInventoryInTransit + MarketAreaInventoryAdjustment);

    public short RegionInventoryTotal => (short)(RegionInventoryVolume + RegionInventoryInTransit + RegionInventoryAdjustment);

    public int Proposed { get => proposed; set => SetInventory(ref proposed, value); }

    public short DealerInventoryAdjustment { get => dealerInventoryAdjustment; set => SetInventory(ref dealerInventoryAdjustment, value); }

    public short DealerInventoryScheduled { get => dealerInventoryScheduled; set => SetInventory(ref dealerInventoryScheduled, value); }

    /// <summary>
    /// Market-area and region adjustments use Set, so no change is raised for their totals.
    /// </summary>
    public short MarketAreaInventoryAdjustment { get => marketAreaInventoryAdjustment; set => Set(ref marketAreaInventoryAdjustment, value); }

    public short RegionInventoryAdjustment { get => regionInventoryAdjustment; set => Set(ref regionInventoryAdjustment, value); }

    public int Suggested { get => suggested; set => Set(ref suggested, value); }

    public int Modifyer { get => modifyer; set => Set(ref modifyer, value); }

    /// <summary>
    /// Reads and writes the inherited Variance directly and raises no change of its own.
    /// </summary>
    public decimal VarToTarget { get => Variance; set => Variance = value; }

    public decimal MarketArea_Heat { get => OverstockPercentage; set => OverstockPercentage = value; }

    /// <summary>
    /// Through the interface, an empty Attributes is created and stored on first access, so
    /// IFastTurn callers never get null; HasAttribute reads the stored value and is false while it
    /// is null.
    /// </summary>
    Attributes IFastTurn.Attributes => Attributes ??= new Attributes();

    public string SegmentTotalDescription => $"{FamilySegment}+{SubCategory}";

    /// <summary>
    /// For "ExcSpecCalc;IR=A", HasAttribute("IR") and HasAttribute("IR", "A") are true,
    /// HasAttribute("IR", "B") is false, and HasAttribute("ExcSpecCalc", "x") is false because that
    /// key's value is null.
    /// </summary>
    public bool HasAttribute(string attributeName, string? attributeValue = null) =>
        Attributes is not null && Attributes.TryGetValue(attributeName, out var value) && (attributeValue is null || value == attributeValue);

    public void RaisePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    public bool TrySetValue(string property, object? value)
    {
        var info = GetType().GetProperty(property);
        if (info is null || !info.CanWrite)
            return false;
        var type = info.PropertyType;
        // Null becomes the type's default, for example 0 for an int. Otherwise Convert.ChangeType
        // converts the value, for example an int to a short, and throws rather than returning
        // false when the value cannot be converted.
        info.SetValue(this, value is null ? (type.IsValueType ? Activator.CreateInstance(type) : null) : Convert.ChangeType(value, type));
        // Raised even when the value did not change, on top of any notice the property's own
        // setter raises.
        RaisePropertyChanged(property);
        return true;
    }

    private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
    {
        // Setting an equal value raises nothing.
        if (EqualityComparer<T>.Default.Equals(field, value))
            return;
        field = value;
        RaisePropertyChanged(propertyName);
    }

    /// <summary>
    /// A change of the dealer's units also changes DealerInventoryTotal.
    /// </summary>
    private void SetInventory<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
    {
        Set(ref field, value, propertyName);
        // Raised even when Set returned early because the value was equal.
        RaisePropertyChanged(nameof(DealerInventoryTotal));
    }
}
