using Posh.Orders;

namespace Posh.App.ViewModels
{
	partial class POFListViewModel
	{
		/// <summary>
		/// Sends the rows to the order API (saveTo names why, for the log); the saved ones come back
		/// pending and are watched until their audit ends. On a failure the rows are marked ERR,
		/// those the API names or else all of them.
		/// </summary>
		private async Task SaveOrders(PofOrderRow[] rows, string saveTo)
		{
			log.Information("Saving {count} orders ({saveTo})", rows.Length, saveTo);
			try
			{
				await _OrderServiceFactory.SaveOrders(rows);
			}
			catch (Exception ex)
			{
				log.Error(ex, "POFListViewModel.SaveOrders failed.");
				rows.UpdateSaveStatus(ex);
				ex.ShowNotificationDialog("WOPS! I Failed To Save Your Orders");
			}
		}
	}
}
