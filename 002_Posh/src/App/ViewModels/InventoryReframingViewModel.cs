/*
 * Fetches inventory reframing records for the current vehicle from OrderStore and reshapes them
 * into dynamic grid rows. A load starts on navigation or on a LoadDataMessage, and a
 * DealerVehicleChangedMessage clears the rows. IRDataRow.Convert turns each distinct column name
 * in the records into a cell of one row per Body, Pep, ShortCode and Series group. IRDataRow then
 * serves those cells as dynamic members, with a sort-prefix convention. The view model registers
 * with the weak-reference messenger in its constructor and unregisters in Destroy.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Dynamic;
using System.Collections;

using Prism.Commands;
using Prism.Navigation;
using Prism.Regions;
using Prism.Services.Dialogs;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

using Serilog;

using Precision.Common;

using Posh.Core;
using Posh.Data;
using Posh.Shared;
using Posh.App.Core;
using Posh.Orders;
using Posh.Messages;

namespace Posh.App.ViewModels
{
	public partial class InventoryReframingViewModel: ObservableRecipient, IRecipient<DealerVehicleChangedMessage>, IRecipient<LoadDataMessage>, IDestructible, INavigationAware
	{
		private readonly ILogger log;
		private readonly OrderStore _orderStore;

		/// <summary>
		/// SetPropertyAndNotifyOnCompletion raises a change notification when a task is assigned
		/// and again when it completes, so the view can track a load in progress.
		/// </summary>
		private TaskNotifier requestTask;

		public Task RequestTask
		{
			get => requestTask;
			set => SetPropertyAndNotifyOnCompletion(ref requestTask, value);
		}


		#region Data Members

		[ObservableProperty]
		private IRDataRow[] refraimings;
		#endregion

		public InventoryReframingViewModel (OrderStore store)
		{
			log = Logging.ForContext("InventoryReframingViewModel");
			_orderStore = store;

			WeakReferenceMessenger.Default.RegisterAll(this);
		}

		public void LoadData ()
		{
			RequestTask = LoadDataAsync();
		}

		public async Task LoadDataAsync ()
		{
			var adv = AppSettings.State.ActiveDealerVehicle;

			try
			{
				// With no current vehicle the method returns without touching Refraimings, so the
				// rows already shown stay in place.
				if (_orderStore.CurrentVehicle.IsDefault)
				{
					return;
				}

				Refraimings = IRDataRow.Convert(await _orderStore.GetInventoryRefraiming(true));
			}
			catch (Exception e)
			{
				log.Error(e, " InventoryReframingViewModel.LoadData failed.");
				e.ShowNotificationDialog(GenericMessage.Create("create your InventroyRefraiming view"));
			}
		}

		#region Event Subscription

		public void Receive (DealerVehicleChangedMessage message)
		{
			// The rows are cleared but not reloaded; new rows appear only after the next
			// LoadDataMessage or navigation.
			Refraimings = Array.Empty<IRDataRow>();
		}

		public void Receive (LoadDataMessage message)
		{
			LoadData();
		}
		#endregion

		public void OnNavigatedTo (NavigationContext navigationContext)
		{
			if (AppSettings.State.ActiveDealerVehicle.IsDefault)
			{
				return;
			}

			LoadData();
		}

		public bool IsNavigationTarget (NavigationContext navigationContext)
		{
			// Returning true makes Prism reuse this instance for every navigation to the view.
			return true;
		}

		public void OnNavigatedFrom (NavigationContext navigationContext)
		{
		}

		public void Destroy ()
		{
			WeakReferenceMessenger.Default.UnregisterAll(this);
		}
	}

	public class IRDataRow: DynamicObject
	{
		private readonly IDictionary<string, string> data;

		public const string SortPrefix = "zzSort";
		/// <summary>
		/// Must equal SortPrefix.Length; GetSortMemberValue cuts this many characters off member
		/// names.
		/// </summary>
		public const int SortPrefixLength = 6;

		public IRDataRow (IDictionary<string, string> source)
		{
			// The keys are copied with case-insensitive lookup, so "series" and "Series" find the
			// same cell.
			data = new Dictionary<string, string>(source, StringComparer.OrdinalIgnoreCase);
		}

		public override IEnumerable<string> GetDynamicMemberNames ()
		{
			return data.Keys;
		}

		public string this[string columnName]
		{
			get
			{
				// A missing column gives null here, while dynamic member access gives an empty
				// string.
				if (data.ContainsKey(columnName))
				{
					return data[columnName];
				}
				else
				{
					return null;
				}
			}
		}

		public override bool TryGetMember (GetMemberBinder binder, out object result)
		{
			var value = string.Empty;

			// For example, a binding to "zzSortSeries" is answered from the "Series" cell, or by
			// the name itself when that cell is empty.
			if (binder.Name.StartsWith(SortPrefix))
			{
				value = GetSortMemberValue(binder.Name);
			}
			else
			{
				data.TryGetValue(binder.Name, out value);
			}

			// It always reports success, so a binding to an unknown column shows an empty string
			// and no binder error is raised.
			result = value ?? string.Empty;
			return true;
		}

		private string GetSortMemberValue (string propertyName)
		{
			var value = string.Empty;
			propertyName = propertyName[SortPrefixLength..];

			data.TryGetValue(propertyName, out value);

			if (!value.IsNullOrEmpty())
			{
				return value;
			}

			// For example, "zzSortPep" with an empty Pep cell returns "Pep".
			return propertyName;
		}

		public static IRDataRow[] Convert (IEnumerable<InventoryRefraiming> items)
		{
			var result = new List<IRDataRow>();
			// Headers are ordered by ColumnPriority, then by name, and Distinct keeps the first
			// place each name reaches. Records with a null ColumnName give no column.
			var columnHeaders = items
				.Where(x => x.ColumnName is not null)
				.OrderBy(x => x.ColumnPriority)
				.ThenBy(x => x.ColumnName)
				.Select(x => x.ColumnName)
				.Distinct()
				.ToList();

			foreach (var item in items.GroupBy(x => new { x.Body, x.Pep, x.ShortCode, x.Series }))
			{
				var data = new Dictionary<string, string> { { "ShortCode", item.Key.ShortCode }, { "Series", item.Key.Series }, { "Body", item.Key.Body }, { "Pep", item.Key.Pep } };

				foreach (var header in columnHeaders)
				{
					// If several records in a group share a column name, only the first one's
					// Value is used. A header with no record in this group still gets an empty
					// cell, so every row has the same keys.
					var match = item.FirstOrDefault(x => x.ColumnName == header);

					if (match is not null)
					{
						data.Add(header, match.Value);
					}
					else
					{
						data.Add(header, string.Empty);
					}
				}
				result.Add(new(data));
			}

			// The rows are sorted by ShortCode, whatever order the groups came in.
			return result.OrderBy(x => x.data["ShortCode"]).ToArray();
		}
	}
}
