namespace Posh.Vin
{
    /// <summary>
    /// Marks the program's own grid data providers.
    /// </summary>
    public interface IPoshDataProvider
    {
    }
}
