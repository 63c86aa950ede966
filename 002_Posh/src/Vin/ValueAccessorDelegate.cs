using Posh.Data;

namespace Posh.Vin
{
    /// <summary>
    /// Reads a VIN grid column's value from a row.
    /// </summary>
    public delegate object ValueAccessorDelegate(VINDetail vin);
}
