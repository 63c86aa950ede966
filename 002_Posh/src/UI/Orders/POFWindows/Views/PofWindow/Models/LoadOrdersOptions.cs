/*
 * Holds the load-orders choices bound by the window and turns them into a RequestHttpOrdersMessage
 * for a vehicle. Fields marked ObservableProperty get generated properties that raise change
 * notifications; the plain properties raise none.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Posh.Core;
using Posh.Data;
using Posh.Shared;

namespace Posh.UI.Orders.POFWindows.Views.PofWindow.Models;

//Maps loosely to OrderScopes and OrderSources
internal partial class LoadOrdersOptions : ObservableObject
{
    [ObservableProperty]
    bool includeAnalystOrders = false;

    //Source, not Scope
    [ObservableProperty]
    bool includeWbdoOrders = true;

    [ObservableProperty]
    bool getUnscheduledOrders = true;

    [ObservableProperty]
    bool getScheduledOrders = false;

    public bool IncludeEvOrders { get; set; } = false;

    [ObservableProperty]
    bool getMapsOrders = false;

    public bool IncludeDaysBack { get; set; } = false;

    /// <summary>
    /// Defaults from the application settings but is sent only when IncludeDaysBack is true;
    /// otherwise the message gets -1.
    /// </summary>
    public int DaysBack { get; set; } = AppSettings.Default.Orders_DaysBack;

    public RequestHttpOrdersMessage CreateRequestMessage(IDealerVehicle vehicle)
    {
        var message = new RequestHttpOrdersMessage();
        message.Vehicle = vehicle;
        message.Scope = OrderScopes.None;
        message.DaysBack = IncludeDaysBack ? DaysBack : -1;
        // Scheduled sets both Scheduled and Locked, unscheduled and maps add their own scopes, and
        // with nothing chosen the scope falls back to Unscheduled; e.g. scheduled plus maps gives
        // Scheduled | Locked | Ownership.
        if (GetScheduledOrders)
        {
            message.Scope = OrderScopes.Scheduled | OrderScopes.Locked;
        }
        if (GetUnscheduledOrders)
        {
            message.Scope |= OrderScopes.Unscheduled;
        }
        if (GetMapsOrders)
        {
            message.Scope |= OrderScopes.Ownership;
        }
        if (message.Scope == OrderScopes.None)
        {
            message.Scope = OrderScopes.Unscheduled;
        }

        // Sources combine the same way and fall back to Wbdo when none are set, so the defaults
        // send Wbdo with the Unscheduled scope.
        if (IncludeWbdoOrders)
        {
            message.Source = OrderSources.Wbdo;
        }
        if (IncludeAnalystOrders)
        {
            message.Source |= OrderSources.Analyst;
        }
        if (IncludeEvOrders)
        {
            message.Source |= OrderSources.Ev;
        }

        if (message.Source == OrderSources.None)
        {
            message.Source = OrderSources.Wbdo;
        }
        return message;
    }
}
