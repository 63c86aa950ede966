/*
 * Exposes the omitted orders held by OrdersCollection and restores the selected ones through a
 * command. The restore snapshots the selected rows, adds them back through AddOrdersToPof, and
 * announces the change with two messages.
 */
using System.Linq;
using System.Collections.Generic;
using System.Windows;

using Prism.Commands;
using Prism.Navigation;
using Prism.Regions;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

using Serilog;

using Posh.Core;
using Posh.Core.Entities;
using Posh.Shared;
using Posh.App.Core;
using Posh.Orders;
using Posh.Messages;

namespace Posh.App.ViewModels
{
	public class OmittedListViewModel : ObservableObject, IDestructible
	{
		private readonly OrdersCollection _ordersCollection;

		public BulkObservableCollection<PofOrderRow> OmittedOrders => _ordersCollection.OmittedOrders;

		public DelegateCommand RestoreMenuItemCommand { get; }

		/// <summary>
		/// The view sets this list. With nothing selected, the restore still sends both messages,
		/// each carrying an empty array.
		/// </summary>
		public List<PofOrderRow> SelectedRows { get; set; } = new List<PofOrderRow>();

		public OmittedListViewModel (OrdersCollection orders)
		{
			RestoreMenuItemCommand = new DelegateCommand(
				() =>
				{
					RestoreEntities();
				});

			_ordersCollection = orders;
		}

		void RestoreEntities ()
		{
			// The snapshot is built before AddOrdersToPof runs, and both messages share this one
			// array.
			var eva = SelectedRows.Select(x => new EntryValueCollection(x)).ToArray();
			_ordersCollection.AddOrdersToPof(SelectedRows);
			NotifyFastTurnOrdersChangedMessage.Send(eva, DealerProposalStatus.Proposed.ToString());
			NotifyVinOrdersChangedMessage.Send(eva, EntryState.Added);
		}

		public void Destroy ()
		{
		}
	}
}
