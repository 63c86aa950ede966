namespace Posh.Vin;

/// <summary>
/// The VIN list's availability filter: off, available units (Active) or sold ones.
/// </summary>
public enum CustomFilters
{
    Off,
    Available,
    Sold,
    Active = Available
}
