/*
 * Fetches the last order numbers into ViewData each time the view is navigated to and on each
 * LoadDataMessage. Both paths run LoadDataAsync and store its task in RequestTask. Registration
 * with the strong-reference messenger keeps the instance alive until Destroy unregisters it.
 */
using System;
using System.Threading.Tasks;

using Prism.Navigation;
using Prism.Regions;

using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.ComponentModel;

using Serilog;

using Posh.Core;
using Posh.Data;
using Posh.App.Core;
using Posh.Shared;
using Posh.Orders;
using Posh.Messages;

namespace Posh.App.ViewModels
{
	public partial class OrderNumbersViewModel : ObservableObject, IRecipient<LoadDataMessage>, IDestructible, INavigationAware
	{
		private readonly ILogger log;
		private readonly OrderStore _facade;

		private TaskNotifier requestTask;

		public Task RequestTask
		{
			set { SetPropertyAndNotifyOnCompletion(ref requestTask, value); }
			get => requestTask;
		}

		[ObservableProperty]
		private LastOrderNumber[] viewData;

		#region Public Methods

		public OrderNumbersViewModel (OrderStore store)
		{
			log = Logging.ForContext(nameof(OrderNumbersViewModel));
			StrongReferenceMessenger.Default.RegisterAll(this);
			_facade = store;
		}
		#endregion

		#region  Event Subscription

		public void Receive (LoadDataMessage message)
		{
			RequestTask = LoadDataAsync();
		}
		#endregion

		public async Task LoadDataAsync ()
		{
			try
			{
				ViewData = await _facade.GetLastOrderNumbers(true);
			}
			catch (TaskCanceledException)
			{

			}
			catch (Exception e)
			{
				log.Error(e, " OrderNumberViewModel.LoadData failed.");
				// Unlike OrderGuideViewModel, the error is shown in a dialog and not rethrown, so
				// RequestTask completes normally.
				e.ShowErrorDialog(GenericMessage.Create("OrderNumber"), "WOPS! Load SummaryRows Failed!");
			}
		}

		public void Destroy ()
		{
			StrongReferenceMessenger.Default.UnregisterAll(this);
		}

		public void OnNavigatedTo (NavigationContext navigationContext)
		{
			// Every navigation reloads, with no check for an active dealer vehicle.
			RequestTask = LoadDataAsync();
		}

		public bool IsNavigationTarget (NavigationContext navigationContext)
		{
			// Returning true makes Prism reuse this instance for each navigation.
			return true;
		}

		public void OnNavigatedFrom (NavigationContext navigationContext)
		{
		}
	}
}
