/*
 * Loads the active dealer vehicle's order templates from a local database context into a bindable
 * collection, refreshing on navigation or when a LoadDataMessage arrives on the strong-reference
 * messenger. Each load runs as RequestTask so the view can track its completion. Failures other
 * than cancellation are logged and shown in an error dialog. Saving writes the whole collection
 * back and asks the order store to reload. Templates become order entries: body and Pep are
 * required, trim and wheelbase are plain, and each comma-separated option is resolved to an id
 * through the cache's key finder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.EntityFrameworkCore;
using Posh.App.Core;
using Posh.Core;
using Posh.Data;
using Posh.Messages;
using Posh.Orders;
using Posh.Shared;
using Prism.Navigation;
using Prism.Regions;
using Serilog;

namespace Posh.App.ViewModels;

// ReSharper disable once InconsistentNaming
public partial class OrderTemplatesViewModel : ObservableObject,
    IRecipient<LoadDataMessage>, IDestructible, INavigationAware
{
    private readonly ILogger log;
    private TaskNotifier requestTask;

    private readonly IDbContextFactory _dbFactory;
    private readonly OrdersDataCache _ordersDataCache;
    private readonly OrderStore _orderStore;

    [ObservableProperty] private BulkObservableCollection<PofOrderTemplate> viewData = new();

    [ObservableProperty] private bool noTemplates;

    [ObservableProperty] private bool editIsActive;

    public PofOrderTemplate SelectedTemplate { get; set; }

    public Task RequestTask
    {
        get => requestTask;
        set => SetPropertyAndNotifyOnCompletion(ref requestTask, value);
    }

    public OrderTemplatesViewModel(IDbContextFactory dbFactory, OrdersDataCache ordersDataCache, OrderStore orderStore)
    {
        log = Logging.ForContext("OrderTemplatesViewModel");

        // The registration is strong, so the messenger keeps this instance reachable until Destroy
        // unregisters it.
        StrongReferenceMessenger.Default.RegisterAll(this);

        _dbFactory = dbFactory;
        _ordersDataCache = ordersDataCache;
        _orderStore = orderStore;
    }

    public void Receive(LoadDataMessage message)
    {
        RequestTask = LoadDataAsync();
    }

    public async Task LoadDataAsync()
    {
        try
        {
            using var db = _dbFactory.GetLocalContext();

            var items = await db.GetOrderTemplatesAsync(AppSettings.State.ActiveDealerVehicle);

            // Clearing before AddRange makes a reload replace the list rather than append to it.
            // NoTemplates comes from the fetched array, so an empty result turns on the
            // empty-state flag.
            ViewData.Clear();
            ViewData.AddRange(items);

            NoTemplates = items.Length == 0;
        }
        catch (TaskCanceledException)
        {
        }
        catch (Exception e)
        {
            log.Error(e, " OrderTemplatesViewModel.LoadData failed.");
            InsultGenerator.ShowErrorDialog(e, GenericMessage.Create("OrderNumber"), "WOPS! Load SummaryRows Failed!");
        }
    }

    [RelayCommand]
    public void UpdateOrders()
    {
        // The selected template's name is sent as an Options entry, filling both value fields.
        // SelectedTemplate must be set, or dereferencing it throws.
        UpdateOrderMessage.Send(new[] { new EntryValue("Options", SelectedTemplate.TemplateName, SelectedTemplate.TemplateName) });
    }

    public async Task SaveTemplates()
    {
        using var db = _dbFactory.GetLocalContext();
        await db.SaveOrderTemplateAsync(ViewData.ToArray());
        // The order store is told to reload for the same vehicle, so it sees the templates just
        // saved.
        _orderStore.Receive(new LoadDataMessage(AppSettings.State.ActiveDealerVehicle));
    }

    public void Destroy()
    {
        StrongReferenceMessenger.Default.UnregisterAll(this);
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        // With no active dealer vehicle, loading is skipped and the previously shown data stays.
        if (AppSettings.State.ActiveDealerVehicle.IsNullOrDefault())
            return;

        RequestTask = LoadDataAsync();
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    //-----------------------------------------------
    //  Publics classes & methods
    //-----------------------------------------------
 
    public IEnumerable<EntryValue> CreateEntries(PofOrderTemplate template)
    {
        if (template.Body.IsNotNullOrEmpty())
            yield return new EntryValue("Body", template.Body, EntryState.Required);

        if (template.Pep.IsNotNullOrEmpty())
            yield return new EntryValue("Pep", template.Pep, EntryState.Required);

        if (template.Trim.IsNotNullOrEmpty())
            yield return new EntryValue("Trim", template.Trim);

        if (template.Wheelbase.IsNotNullOrEmpty())
            yield return new EntryValue("Wheelbase", template.Wheelbase);

        if (template.Options.IsNotNullOrEmpty())
        {
            var keyFinder = _ordersDataCache.KeyFinder;
            // For example, "A, ,B " splits into "A", " " and "B ". After trimming and filtering,
            // only "A" and "B" yield entries.
            var options = template.Options.Split(',').Select(x => x.Trim()).Where(x => x.IsNotNullOrEmpty());
            foreach (var option in options)
            {
                var id = keyFinder.GetUniqueIdFromOption(option);
                yield return new EntryValue("Options", id, option);
            }
        }
    }
}
