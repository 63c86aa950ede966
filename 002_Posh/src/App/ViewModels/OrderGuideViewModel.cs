/*
 * Fetches the order guide translations when a LoadDataMessage arrives and exposes them, along with
 * a ShowHide flag, for binding. The view model registers with the strong-reference messenger,
 * which holds the instance until Destroy unregisters it.
 */
using System;
using System.Threading.Tasks;

using Prism.Navigation;

using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.ComponentModel;

using Serilog;

using Posh.Core;
using Posh.App.Core;
using Posh.Orders;
using Posh.Data;
using Posh.Shared;
using Posh.Messages;

namespace Posh.App.ViewModels
{
	public partial class OrderGuideViewModel: ObservableObject, IRecipient<LoadDataMessage>, IDestructible
	{
		private readonly ILogger log;
		private readonly OrderStore _orderStore;

		private TaskNotifier requestTask;

		[ObservableProperty]
		private Translation[] translations;

		[ObservableProperty]
		private bool showHide;

		/// <summary>
		/// Gives the view the WersCode property name as a string for identifying style rows.
		/// </summary>
		public static string StyleRowPropertyName => nameof(Translation.WersCode);


		public Task RequestTask
		{
			get => requestTask;
			set => SetPropertyAndNotifyOnCompletion(ref requestTask, value);
		}

		public OrderGuideViewModel (OrderStore store)
		{
			log = Logging.ForContext(nameof(OrderGuideViewModel));
			StrongReferenceMessenger.Default.RegisterAll(this);
			_orderStore = store;
		}

		public void Receive (LoadDataMessage message)
		{
			// The task is kept in RequestTask, so an exception thrown by the load surfaces through
			// that task and not through Receive.
			RequestTask = LoadDataAsync();
		}

		public async Task LoadDataAsync ()
		{
			try
			{
				Translations = await _orderStore.GetTranslationsAsync(true);
			}
			catch (TaskCanceledException)
			{

			}
			catch (Exception e)
			{
				log.Error(e, " OrderGuideViewModel.LoadData failed.");
				// Any other failure is logged, wrapped in a PoshException and rethrown.
				throw new PoshException(e, "WOPS! I Failed To Load the Order Guide", GenericMessage.Create("Order Guide"));
			}
		}

		public void Destroy ()
		{
			StrongReferenceMessenger.Default.UnregisterAll(this);
		}

	}
}
