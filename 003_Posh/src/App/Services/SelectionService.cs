namespace Posh.App.Services;

/// <summary>
/// Registered as a singleton by ConfigureServices. Nothing asks it for anything, so it holds
/// nothing: the selected dealer vehicle is AppSettings.State.ActiveDealerVehicle.
/// </summary>
public class SelectionService
{
}
