/*
 * Keeps an observable list of rules fetched from the order store and lets two switches turn them
 * on or off, one for all rules and one for rules tagged IR. A LoadDataMessage or a navigation
 * starts a load, and LoadData stores the running task in RequestTask so the view can follow its
 * completion. A dealer-vehicle change empties the list. Destroy removes the messenger
 * registrations made in the constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Posh.Core;
using Posh.Data;
using Posh.Messages;
using Posh.Orders;
using Precision.Common;
using Prism.Navigation;
using Prism.Regions;
using Serilog;

namespace Posh.App.ViewModels;

public partial class RulesListViewModel : ObservableObject, IRecipient<LoadDataMessage>, IDestructible, INavigationAware, IRecipient<DealerVehicleChangedMessage> {
    private readonly ILogger log = Logging.ForContext("RulesListViewModel");

    private readonly OrderStore _facade;
    public RulesListViewModel(OrderStore cache) {
        _facade = cache;

        // RegisterAll subscribes this instance to both message types it implements IRecipient for;
        // Destroy undoes it.
        WeakReferenceMessenger.Default.RegisterAll(this);
    }

    public ObservableCollection<ObservableRule> Rules { get; init; } = new ObservableCollection<ObservableRule>();

    [ObservableProperty]
    private bool irToggleButtonIsVisible;


    private TaskNotifier requestTask;

    public Task RequestTask {
        get => requestTask;
        set => SetPropertyAndNotifyOnCompletion(ref requestTask, value);
    }

    [ObservableProperty]
    private bool rulesAreEnabled = true;

    [ObservableProperty]
    private bool irRulesAreEnabled = true;

    /// <summary>
    /// The IR toggle's visibility comes from the message and is set before the reload starts.
    /// </summary>
    public void Receive(LoadDataMessage message) {
        IrToggleButtonIsVisible = message.Value.IsIR;
        LoadData();
    }

    public void Receive(DealerVehicleChangedMessage message) {
        Rules.Clear();
    }

    /// <summary>
    /// Assigning to RequestTask raises a property change now and again when the task completes.
    /// </summary>
    public void LoadData() {
        RequestTask = LoadDataAsync();
    }

    public async Task LoadDataAsync() {
        // With no active dealer vehicle nothing is fetched and the current list is left as it is.
        if (AppSettings.State.ActiveDealerVehicle.IsDefault) {
            return;
        }

        // The rules the order store made its expectations of, so switching one switches its check.
        var rules = await _facade.GetRulesAsync(hardLoad: false);

        // The rules are rebuilt as fresh ObservableRule wrappers. A master switch that is
        // currently off is reapplied so new rules match it; switches that are on are not
        // reapplied.
        Rules.Clear();
        Rules.AddRange(rules.Select(x => new ObservableRule(x)));
        if (!RulesAreEnabled) {
            OnRulesAreEnabledChanged(RulesAreEnabled);
        }

        if (!IrRulesAreEnabled) {
            OnIrRulesAreEnabledChanged(IrRulesAreEnabled);
        }
    }

    /// <summary>
    /// Runs when RulesAreEnabled changes and sets every rule to the new value, overriding any
    /// individual rule's setting.
    /// </summary>
    partial void OnRulesAreEnabledChanged(bool value) {
        var enableRules = value;
        Rules.ForEach(x => x.IsEnabled = enableRules);
        log.Information("All rules are {EnabledDisabled}", enableRules ? "enabled" : "disabled");
    }

    partial void OnIrRulesAreEnabledChanged(bool value) {
        var enableRules = value;
        // Matches tags against "IR" case-insensitively, so this switch touches only IR rules and
        // leaves the rest alone.
        Rules.Where(x => x.Tags.Contains("IR", StringComparison.OrdinalIgnoreCase)).ForEach(x => x.IsEnabled = enableRules);
        log.Information("IR rules are {EnabledDisabled}", enableRules ? "enabled" : "disabled");
    }


    #region INavigationAware, IDestructible
    /// <summary>
    /// Reloads on every visit; LoadDataAsync itself returns early when there is no active vehicle.
    /// </summary>
    public void OnNavigatedTo(NavigationContext navigationContext) {
        LoadData();
    }

    public bool IsNavigationTarget(NavigationContext navigationContext) {
        // Returning true lets navigation reuse this instance instead of creating a new one.
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext) {
    }

    public void Destroy() {
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }

    #endregion
}
