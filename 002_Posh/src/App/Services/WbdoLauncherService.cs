using System.Diagnostics;
using System.Text;
using Newtonsoft.Json;
using Posh.Core;
using Posh.Data;
using Posh.Orders;

namespace Posh.App.Services;

/// <summary>
/// The dealer vehicle's page on the WBDO portal (the setting WbdoUrl): opened in the browser, and
/// sent the wholesale commitments.
/// </summary>
public static class WbdoLauncherService
{
    private static readonly ILogger log = Logging.ForContext(nameof(WbdoLauncherService));

    /// <summary>
    /// The browser opened for the last vehicle, when the system hands one back.
    /// </summary>
    private static Process browser;

    private static Uri VehiclePage(IDealerVehicle v) =>
        new(new Uri(AppSettings.Default.WbdoUrl), $"?d={Uri.EscapeDataString(v.DealerCode)}&v={Uri.EscapeDataString(v.VehicleName)}");

    /// <summary>
    /// Opens the vehicle's page in the browser; unless the window is preserved, the one opened for
    /// the last vehicle is closed first.
    /// </summary>
    public static void LaunchWbdoForDealerVehicle(IDealerVehicle v, bool preserveBrowserWindow)
    {
        if (!preserveBrowserWindow && browser is { HasExited: false })
            browser.CloseMainWindow();

        var page = VehiclePage(v);
        log.Information("Opening {Page}", page);
        browser = Process.Start(new ProcessStartInfo(page.ToString()) { UseShellExecute = true });
    }

    /// <summary>
    /// Sends the analyst's commitment count of each entity to the vehicle's page; a refusal throws
    /// an ApplicationException with the portal's answer.
    /// </summary>
    public static async Task CommitWholesale(IDealerVehicle v, WholesaleOtdCommitment[] commitments)
    {
        var json = JsonConvert.SerializeObject(commitments.Select(x => new { x.Entity, Count = x.AnalystCommitmentCount }));
        using var http = new HttpClient();
        using var response = await http.PostAsync(VehiclePage(v), new StringContent(json, Encoding.UTF8, "application/json"));
        if (!response.IsSuccessStatusCode)
            throw new ApplicationException($"WBDO refused the commitments ({(int)response.StatusCode}): {await response.Content.ReadAsStringAsync()}");
    }
}
