/*
 * Backs the proposed-orders grid for the active dealer vehicle: loading, filtering, editing,
 * numbering, omitting, duplicating and saving order rows. LoadOrders clears the view and fills in
 * default load options. It then starts the orders request and hands it to LoadAllOrdersDataAsync,
 * which first awaits anchor columns, the last order numbers and the hide codes, and only then the
 * orders. The orders are split into shown and omitted rows, and the additions are broadcast. Edits
 * arrive as UpdateOrderMessage and are applied to each selected row, which is then auto-updated
 * and evaluated through the shared cache. Other components read the rows through
 * RequestPofOrdersMessage, whose reply waits for any pending RequestTask.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Posh.App.Core;
using Posh.Core;
using Posh.Core.Entities;
using Posh.Data;
using Posh.Messages;
using Posh.Orders;
using Posh.Shared;
using Posh.UI.Orders.POFWindows.Views.PofWindow.Models;
using Precision.Common;
using Prism.Navigation;
using Prism.Regions;
using Prism.Services.Dialogs;
using Serilog;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using static Precision.Common.Extensions;

namespace Posh.App.ViewModels
{
	partial class POFListViewModel : ObservableObject
		, IDestructible
		, IJournalAware
		, INavigationAware
		, IRegionMemberLifetime
		, IRecipient<LoadDataMessage>
		, IRecipient<UpdateOrderMessage>
		, IRecipient<NextOrderNumberMessage>
		, IRecipient<DealerVehicleChangedMessage>
	{
		protected ILogger log;
		private readonly OrderService _OrderServiceFactory;
		private readonly OrderStore _facade;
		private readonly OrdersDataCache _cache;
		private readonly OrdersCollection _ordersCollection;
		/// <summary>
		/// Codes that cause analyst-sourced orders to be omitted. The set is replaced on each load
		/// before the orders are awaited, so ShouldHideOrder sees the codes of the current load.
		/// </summary>
		HashSet<string> hideOrdersWithTheseCodes = new ();
		private string startingOrderNumber = string.Empty;

		public string StartingOrderNumber
		{
			get => startingOrderNumber;
			set
			{
				// Upper-casing happens before SetProperty, so both the stored value and the
				// equality check use the normalized form. Null stays null.
				value = value?.ToUpper();
				if (SetProperty(ref startingOrderNumber, value))
				{
					// SetOrderNumbers can only run when a starting number exists, so the command
					// must re-query whenever that number changes.
					SetOrderNumbersCommand.NotifyCanExecuteChanged();
				}
			}
		}

		public bool PersistInHistory()
		{
			return true;
		}

		/// <summary>
		/// Exposes the shared collection's list, so clearing or adding here changes what every
		/// other user of OrdersCollection sees.
		/// </summary>
		public BulkObservableCollection<PofOrderRow> ProposedOrders => _ordersCollection.PofOrders;

		/// <summary>
		/// Read fresh on each access, so it can differ from loadedVehicle once the active vehicle
		/// changes.
		/// </summary>
		private IDealerVehicle Vehicle => AppSettings.State.ActiveDealerVehicle;

		/// <summary>
		/// The vehicle whose orders the last load asked for.
		/// </summary>
		private IDealerVehicle loadedVehicle;

		/// <summary>
		/// Set false while a load runs. It also drives whether RefreshAnchorColumns can execute, so
		/// a reload cannot start mid-load.
		/// </summary>
		[ObservableProperty]
		[NotifyCanExecuteChangedFor(nameof(RefreshAnchorColumnsCommand))]
		private bool enableToolbar = false;

		[ObservableProperty]
		private PofOrderRow? selectedOrder;

		[ObservableProperty]
		private ICollectionView? visibleRows;

		[ObservableProperty]
		private bool autoFilterEnabled;

		/// <summary>
		/// Setting a task raises a notification at once and again when the task completes.
		/// GetEntitiesAsync awaits it so it never returns a half-filled list.
		/// </summary>
		private TaskNotifier requestTask;
		public Task RequestTask
		{
			get => requestTask;
			set => SetPropertyAndNotifyOnCompletion(ref requestTask, value);
		}

		public LoadOrdersOptions LoadOptions { get; set; } = new();

		/// <summary>
		/// The order of this list matters: UpdateOrderMessage looks at its last row, and
		/// SetOrderNumbers numbers the rows in sequence.
		/// </summary>
		public List<PofOrderRow> SelectedRows { get; } = [];

		public POFColumnCollection POFColumns { get; init; }

		public OrderCountViewModel OrderCount { get; } = new();

		[ObservableProperty]
		private bool isNotOTD = true;

		[ObservableProperty]
		private bool useStandardAnchorColumns = true;

		[ObservableProperty]
		public string status = string.Empty;

		public POFListViewModel(OrderService factory, OrdersCollection ordersCollection, OrdersDataCache cache, OrderStore facade)
		{
			log = Logging.ForContext(nameof(POFListViewModel));
			_facade = facade;
			_cache = cache;
			log.Information("View created");
			_ordersCollection = ordersCollection;
			POFColumns = OrdersColumnCollectionFactory.CreateColumnCollection(_ordersCollection.PofOrders);
			_OrderServiceFactory = factory;

			// RegisterAll wires the four IRecipient handlers. The two request messages below are
			// registered separately because they need replies.
			WeakReferenceMessenger.Default.RegisterAll(this);
			EnableToolbar = AppSettings.State.ActiveDealerVehicle.IsDefault;

			WeakReferenceMessenger.Default.Register<POFListViewModel, RequestPofOrdersMessage>(this, async (r, m) =>
			{
				// A request message accepts only one reply, so a second responder only logs a
				// warning.
				if (!m.HasReceivedResponse)
				{
					// The reply is the task itself, so the requester awaits the load, not this
					// handler.
					m.Reply(GetEntitiesAsync(r, m));
				}
				else
				{
					log.Warning($"{nameof(RequestPofOrdersMessage)} has already been responded to");
				}
			});
			WeakReferenceMessenger.Default.Register<POFListViewModel, RequestExtraIncomingMessage>(this, (r, m) =>
			{
				m.Reply(r._facade.GetExtraIncomingAsync());
			});
		}

		public void Receive(LoadDataMessage message)
		{
			// A LoadDataMessage resets the view to standard anchor columns before reloading.
			// RefreshAnchorColumns keeps the current setting instead.
			UseStandardAnchorColumns = true;
			LoadOrders();
		}

		public void Receive(DealerVehicleChangedMessage message)
		{
			ClearView();
		}

		public void Receive(NextOrderNumberMessage message)
		{
			StartingOrderNumber = message.OrderNumber;
		}

		public void Receive(UpdateOrderMessage message)
		{
			var stopwatch = Stopwatch.StartNew();
			var entries = message.Value;
			var isBodyChange = entries.Any(x => x.PropertyName == "Body" && x.ChangeState == EntryState.Added);
			PofOrderRow? lastRow = SelectedRows.LastOrDefault();
			// An added Body entry creates a fresh row when nothing is selected or when the last
			// selected row already has a body. AddNewOrder makes that row the only selection, so
			// the edit lands on it alone. Example: selection [A with body X] plus an added Body
			// gives a new row N and selection [N].
			if (isBodyChange && (lastRow is null || lastRow.Body.IsNotNullOrEmpty()))
			{
				AddNewOrder();
			}

			if (SelectedRows.Count == 0)
			{
				InsultGenerator.ShowDialog("Select an order", "Pay Attention", "&#xe401;");
				return;
			}

			// The first ReadOnly entry is a condition, not an edit. A row whose value for that
			// field is filled and different is skipped. With no such entry, HasRequiredEntry
			// passes every row.
			var isRequired = entries.Where(x => x.ChangeState == EntryState.ReadOnly).FirstOrDefault();
			int skipped = 0;
			// Tracking starts before the edits, so one committed change message covers every row
			// changed in the loop.
			var tracker = SelectedRows.TrackChanges();
			foreach (var selected in SelectedRows)
			{
				if (!HasRequiredEntry(selected, isRequired))
				{
					skipped++;
					continue;
				}

				// CanChangeEntry looks only at the entries, so its result is the same for every
				// row.
				if (!CanChangeEntry(entries))
				{
					skipped++;
					continue;
				}

				var features = selected.Features;
				foreach (var entry in entries.Where(x => x.ChangeState != EntryState.ReadOnly))
				{
					// The origin is set before UpdateEntry, so the feature already carries the
					// User origin when its value changes.
					features[entry.UniqueId].ChangeOrigin = ChangeOrigins.User;
					features.UpdateEntry(entry);
				}

				// Auto-update runs before evaluation, so the evaluation sees the values
				// auto-update derived.
				_cache.EntityProcessor.AutoUpdateOrders(features);
				_cache.EntityEvaluator.EvaluateOrders(features);
			}

			tracker.CommitChangesAndSendMessage();
			// The skip notice is shown only when a required entry exists.
			if (skipped > 0 && !isRequired.IsDefault)
			{
				NotifyUserOrdersWereSkipped(SelectedRows.Count, skipped, isRequired);
			}

			stopwatch.Stop();
			log.Debug("UpdateOrderMessage took {elapsed}ms", stopwatch.ElapsedMilliseconds);
		}

		private async Task<IEntity[]> GetEntitiesAsync(POFListViewModel r, RequestPofOrdersMessage m)
		{
			// Returns nothing when no vehicle is active or when the active vehicle differs from
			// the last loaded one. Before any load, loadedVehicle is null and the comparison does
			// not block.
			if (Vehicle.IsDefault)
			{
				return [];
			}

			if (loadedVehicle?.IsSame(Vehicle) == false)
			{
				return [];
			}

			if (RequestTask is not null)
			{
				await RequestTask;
			}

			return r.ProposedOrders.ToArray();
		}

		private void ClearView()
		{
			// Only MOD and NEW rows count as unsaved, and the user is offered a save before they
			// are cleared.
			var ordersToSave = ProposedOrders.Where(x => x.Progress is "MOD" or "NEW").ToArray();
			if (ordersToSave.Any())
			{
				bool doSave = false;
				InsultGenerator.DialogService.ShowDialog("SavePromptDialog", null, r => doSave = r.Result == ButtonResult.OK);
				if (doSave)
				{
					log.Information("Saving orders before clearing view.");
					// The save is stored in RequestTask rather than awaited, so clearing continues
					// at once. The saved rows stay referenced by ordersToSave.
					RequestTask = SaveOrders(ordersToSave, "SAVE_TO_ANALYST_ORDER");
				}
			}

			log.Information("Clearing View");
			SelectedRows.Clear();
			POFColumns.Clear();
			ProposedOrders.Clear();
			// Listeners holding fast-turn and VIN data built from these rows are told to clear as
			// well.
			NotifyFastTurnOrdersChangedMessage.SendMessageToClear();
			NotifyVinOrdersChangedMessage.SendMessageToClear();
		}

		[RelayCommand]
		public void LoadOrders()
		{
			if (Vehicle.IsDefault)
			{
				return;
			}

			// At least one source and one schedule kind must be requested. Example: with all six
			// flags false, IncludeWbdoOrders and GetUnscheduledOrders become true.
			if (!LoadOptions.IncludeAnalystOrders && !LoadOptions.IncludeWbdoOrders && !LoadOptions.IncludeEvOrders)
			{
				LoadOptions.IncludeWbdoOrders = true;
			}

			if (!LoadOptions.GetScheduledOrders && !LoadOptions.GetUnscheduledOrders && !LoadOptions.GetMapsOrders)
			{
				LoadOptions.GetUnscheduledOrders = true;
			}

			// Clearing comes before the request starts, so the save prompt appears before any
			// loading.
			ClearView();
			IsNotOTD = !Vehicle.IsOTD;
			var args = LoadOptions.CreateRequestMessage(Vehicle);
			// The orders request starts here and runs while LoadAllOrdersDataAsync loads columns,
			// numbers and codes; the orders are awaited last.
			var ordersTask = _OrderServiceFactory.LoadOrders(args);
			RequestTask = LoadAllOrdersDataAsync(ordersTask);
		}

		public void AutoFillOrders(string[] columns, PofOrderRow[] rows)
		{
			// Suggestions are built from the "Combined" fast-turn data, not from the active
			// vehicle's.
			string vehicle = "Combined";
			var fastTurns = WeakReferenceMessenger.Default.Send(new RequestFastTurnsForPeriod(vehicle)).FirstOrDefault();
			var builder = new SuggestionBuilderFactory(vehicle, fastTurns, _cache.EntityProcessor
				, _facade.RuleExpectations);
			builder.CreateSuggestionsAndUpdatePofOrder(columns, rows);
			// Suggestions change the rows' features, so each row is evaluated again afterwards.
			foreach (var row in rows)
			{
				_cache.EntityEvaluator.EvaluateOrders(row.Features);
			}
		}

		private async Task LoadAllOrdersDataAsync(Task<EntityValues[]> ordersTask)
		{
			EnableToolbar = false;
			// Recorded before any await, so GetEntitiesAsync compares against this load's vehicle
			// even while the load is still running.
			loadedVehicle = Vehicle;
			try
			{
				var anchorColumns = await _facade.GetAnchorColumns();
				POFColumns.Load(anchorColumns, Vehicle, UseStandardAnchorColumns);
				await LoadOrderNumbers();
				hideOrdersWithTheseCodes = await _facade.GetHideOrdersWithCode();
				EntityValues[] orders = await ordersTask;
				DisplayOrders(orders);
			}
			catch (TaskCanceledException)
			{
				//request canceled
			}
			catch (APIProblemException ex)
			{
				ex.ShowNotificationDialog();
			}
			catch (Exception ex) when (ex is not APIProblemException)
			{
				log.Verbose(ex, " POFListViewModel.LoadData failed.");
				InsultGenerator.ShowErrorDialog(ex, "WOPS! I Failed To Get Your Orders");
			}
			finally
			{
				// The toolbar is re-enabled after success, cancellation and failure alike.
				EnableToolbar = true;
			}
		}

		private void DisplayOrders(EntityValues[] orders)
		{
			var proposedOrders = new List<PofOrderRow>();
			var omittedOrders = new List<PofOrderRow>();
			foreach (var entity in orders)
			{
				if (ShouldHideOrder(entity))
				{
					omittedOrders.Add(new PofOrderRow(entity));
					continue;
				}

				proposedOrders.Add(new PofOrderRow(entity));
			}

			if (omittedOrders.Count > 0)
			{
				int retailCount = omittedOrders.Count(x => x.IsARetail);
				// Retail orders are hidden for being retail alone, so the remaining omitted rows
				// were hidden by code. Example: 5 omitted with 2 retail means 3 hidden by code.
				int codeCount = omittedOrders.Count - retailCount;
				log.Information("Omitting {cnt} retail orders and {codeCount} orders with codes {@codes}",
					retailCount, codeCount, hideOrdersWithTheseCodes);
			}

			foreach (var row in proposedOrders)
			{
				// Unscheduled-clean stock rows are auto-updated before evaluation. SCHED rows are
				// not evaluated at all.
				if (row.Progress == "STOCK" && row.Status == "Unscheduled-Clean")
				{
					_cache.EntityProcessor.AutoUpdateOrders(row.Features);
				}

				if (row.Progress != "SCHED")
				{
					_cache.EntityEvaluator.EvaluateOrders(row.Features);
				}
			}

			// Additions are recorded before the rows enter the collection and committed
			// afterwards, so one message covers the whole load.
			var tracker = new OrdersChangeTracker();
			tracker.AddChanges(proposedOrders, EntryState.Added);
			_ordersCollection.AddOrdersToPof(proposedOrders);
			_ordersCollection.AddOrdersToOmittted(omittedOrders);
			tracker.CommitChangesAndSendMessage();
			// The counts cover shown and omitted rows together.
			OrderCount.SetCounts(proposedOrders.Union(omittedOrders));
			var @values = proposedOrders.Select(x => new EntryValueCollection(x))
				.ToArray();
			NotifyVinOrdersChangedMessage.Send(values, EntryState.Added);
			WeakReferenceMessenger.Default.Send(new SortOrdersMessage());
		}

		private bool ShouldHideOrder(EntityValues entity)
		{
			if (entity.IsARetail)
			{
				return true;
			}

			// The codes are every field value plus every option value. Only analyst-sourced orders
			// are checked against the hide list, so a matching code from another source still
			// shows.
			HashSet<string> analystCodes = [.. entity.Fields.Select(x => x.Value).Union(entity.Options.Values)];
			if (entity.ApiSource == OrderSources.Analyst)
			{
				if (analystCodes.Any(hideOrdersWithTheseCodes.Contains))
				{
					return true;
				}
			}

			return false;
		}

		private async Task LoadOrderNumbers()
		{
			LastOrderNumber[] lastOrder = await _facade.GetLastOrderNumbers();
			// The number of the most recently created order seeds StartingOrderNumber. With no
			// entries it becomes null, which disables SetOrderNumbers.
			StartingOrderNumber = lastOrder.OrderByDescending(x => x.OrderCreatedOn).FirstOrDefault()?.OrderNumber;
		}

		internal async Task DeleteOrders(PofOrderRow[] orderRows)
		{
			await Task.Delay(1);
			if (orderRows.Length == 0)
			{
				return;
			}

			// A single retail row blocks the whole delete, and no row is changed.
			if (orderRows.Any(x => x.IsARetail))
			{
				InsultGenerator.ShowDialog("I refuse to delete retail orders", "Pay Attention", "&#xe401;");
			}
			else
			{
				_ordersCollection.AddOrdersToOmittted(orderRows);
				// The removal is broadcast before the rows are marked DEL and flagged for
				// deletion.
				orderRows.CreateChanges(EntryState.Removed).CommitChangesAndSendMessage();
				foreach (var row in orderRows)
				{
					row.Progress = "DEL";
					row.Delete = true;
				}
			}
		}

		private static bool HasRequiredEntry(PofOrderRow order, EntryValue entry)
		{
			if (entry.IsDefault)
			{
				return true;
			}

			// A row passes when its value for the required field is empty or equal. Example: with
			// Body=X required, rows with an empty body or X pass, and Y is skipped.
			string orderValue = order[entry.UniqueId];
			return orderValue.IsNullOrEmpty() || orderValue == entry.Value;
		}

		private bool CanChangeEntry(EntryValue[] entries)
		{
			// Non-OTD vehicles allow any change. OTD vehicles refuse the removal of Body, Entity
			// or Powertrain and name the refused properties in the dialog.
			if (IsNotOTD)
			{
				return true;
			}

			string add = entries.Where(x => x.ChangeState == EntryState.Removed && x.PropertyName is "Body" or "Entity" or "Powertrain")
				.Select(x => x.PropertyName).Distinct().StringJoin(",");
			if (add.Length > 0)
			{
				InsultGenerator.ShowDialog($"{add}'s are readonly", "Pay Attention", "&#xe401;");
				return false;
			}

			return true;
		}

		private void NotifyUserOrdersWereSkipped(int ordersCount, int skipped, EntryValue isRequired)
		{
			string message;
			// Example: with 3 selected and 3 skipped the message is "No orders were updated". With
			// 3 selected and 1 skipped it is "1 order couldn't be updated".
			if (skipped == ordersCount)
			{
				message = "No orders were updated";
			}
			else
			{
				message = $"{skipped} order{(skipped > 1 ? "s" : "")} couldn't be updated";
			}

			message += $"\r\n because {isRequired.PropertyName} != {isRequired.Value}";
			log.Warning(message);
			InsultGenerator.ShowDialog(message, "Pay Attention", "&#xe401;");
		}

		[RelayCommand]
		private void RecoverOrders()
		{
			ClearView();
			// Uses the same loading pipeline as LoadOrders, but the rows come from recovery and
			// the load options are left as they are.
			var ordersTask = _OrderServiceFactory.RecoverOrdersAsync(Vehicle);
			RequestTask = LoadAllOrdersDataAsync(ordersTask);
		}

		[RelayCommand(CanExecute = nameof(CanSetOrderNumbers))]
		private void SetOrderNumbers()
		{
			if (SelectedRows.Any())
			{
				// The first selected row takes the starting number itself. Each later row i takes
				// generated number i-1. The last generated number then becomes the next start.
				var orderNumbers = LastOrderNumber.IncrementOrderNumbers(StartingOrderNumber, SelectedRows.Count)
					.ToArray();
				SelectedRows[0].OrderNumber = StartingOrderNumber;
				for (int i = 1; i < SelectedRows.Count; i++)
				{
					SelectedRows[i].OrderNumber = orderNumbers[i - 1];
				}

				StartingOrderNumber = orderNumbers.Last();
			}
		}

		private bool CanSetOrderNumbers()
		{
			return !StartingOrderNumber.IsNullOrEmpty();
		}

		[RelayCommand]
		private async Task OmitOrders(string action)
		{
			var orders = SelectedRows.ToArray();
			// HideAll omits every proposed row, and HideSelected or any other action omits the
			// selection. Delete first asks, then deletes the selection through the order service,
			// takes it out of the analyst list and marks it DEL before omitting it.
			if (action == "HideAll")
			{
				orders = ProposedOrders.ToArray();
			}
			else if (action == "Delete")
			{
				var result = MessageBox.Show("Are you sure you want to delete these orders?", "Delete Orders", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (result == MessageBoxResult.Yes)
				{
					await _OrderServiceFactory.DeleteAnalystOrders(orders);
					_ordersCollection.AllAnalystOrders.RemoveRange(orders, false);
					foreach (var row in orders)
					{
						row.Progress = "DEL";
					}
				}
				else
				{
					return;
				}
			}
			else if (action == "HideSelected")
			{
				orders = SelectedRows.ToArray();
			}

			// Change state is cleared before the removal entries are built, so those entries come
			// from rows with no pending change state.
			orders.ForEach(x => x.ClearChangeState());
			var entries = orders.Select(x => new EntryValueCollection(x, EntryState.Removed)).ToArray();
			NotifyFastTurnOrdersChangedMessage.Send(entries, "Proposed");
			NotifyVinOrdersChangedMessage.Send(entries, EntryState.Removed);
			_ordersCollection.AddOrdersToOmittted(orders);
		}

		[RelayCommand]
		private void DuplicateOrders(string action)
		{
			OrdersChangeTracker tracker = new OrdersChangeTracker();
			foreach (var row in SelectedRows)
			{
				// Each copy is made for the active vehicle and appended directly to the proposed
				// list, and its addition is tracked.
				var copy = row.CreateCopy(Vehicle);
				tracker.AddChanges(copy, EntryState.Added);
				ProposedOrders.Add(copy);
			}

			tracker.CommitChangesAndSendMessage();
		}

		[RelayCommand(CanExecute = (nameof(UserIsTogglingAnchorColumns)))]
		private void RefreshAnchorColumns()
		{
			LoadOrders();
		}

		private bool UserIsTogglingAnchorColumns()
		{
			return EnableToolbar;
		}

		[RelayCommand]
		public void AddNewOrder()
		{
			// The new row goes into both the analyst and the proposed lists and becomes the only
			// selection.
			var newOrder = new PofOrderRow(Vehicle);
			_ordersCollection.AllAnalystOrders.Add(newOrder);
			_ordersCollection.PofOrders.Add(newOrder);
			SelectedRows.Clear();
			SelectedRows.Add(newOrder);
		}

		[RelayCommand]
		public async Task SaveVisible(string saveTo)
		{
			// Saves visible rows except STOCK, keeping those that can be created for the vehicle
			// or are in FAIL, ERR, UNVERIF or MOD. REFRESH_WAIT also adds *PASS* rows.
			var saved = ((IEnumerable)VisibleRows).Cast<PofOrderRow>()
				.Where(x => x.Progress != "STOCK")
				.Where(x => x.CanCreateInWbdo(Vehicle) || x.Progress is "FAIL" or "ERR" or "UNVERIF" or "MOD")
				.ToList();
			if (saveTo == "REFRESH_WAIT")
			{
				var refresh = ((IEnumerable)VisibleRows).Cast<PofOrderRow>()
					.Where(x => x.Progress == "*PASS*")
					.ToArray();
				saved.AddRange(refresh);
			}

			await SaveOrders(saved.ToArray(), saveTo);
		}

		[RelayCommand]
		public async Task SaveSelected(string saveTo)
		{
			PofOrderRow[] selected = SelectedRows.ToArray();
			await SaveOrders(selected, saveTo);
		}

		public void OnNavigatedTo(NavigationContext navigationContext)
		{
			// Navigating here loads only when a dealer vehicle is active.
			if (AppSettings.State.ActiveDealerVehicle.IsDefault)
			{
				return;
			}

			LoadOrders();
		}

		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			return true;
		}

		public void OnNavigatedFrom(NavigationContext navigationContext)
		{
		}

		public bool KeepAlive
		{
			get => false;
		}

		public void Destroy()
		{
			log.Information("ViewModel destroyed");
			// Column resources are released and both messengers are unregistered, so this instance
			// receives no further messages.
			POFColumns.Dispose();

			StrongReferenceMessenger.Default.UnregisterAll(this);
			WeakReferenceMessenger.Default.UnregisterAll(this);
		}
	}
}
