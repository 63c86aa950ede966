namespace Posh.Vin;

/// <summary>
/// The program's VIN row brushes (WPF, its own Posh.Vin.VinBrushes) as the core hands them on to
/// the rows: the same objects, read once; null where the program is not loaded.
/// </summary>
internal static class VinBrushes
{
    public static readonly object ALT_LINE = Type.GetType("Posh.Vin.VinBrushes, Posh")?.GetField(nameof(ALT_LINE))?.GetValue(null);
}
