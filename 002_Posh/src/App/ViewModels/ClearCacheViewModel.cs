/*
 * Lets the user pick which locally cached tables to clear, deletes them through
 * DeleteLocalDataService using a local database context, then closes the dialog and shows a
 * notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Posh.Data;
using Posh.Services;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Posh.App.ViewModels
{
    public partial class ClearCacheViewModel : ObservableObject, IDialogAware
    {
        private readonly IRegionManager _regionManager;
        private readonly IDbContextFactory _dbContextProvider;
        /// <summary>
        /// Each flag is bound from the dialog. ClearCache turns the flags into a list of table
        /// names.
        /// </summary>
        public bool ClearFastTurns { get; set; }
        public bool ClearVins { get; set; }
        public bool ClearOrders { get; set; }
        public bool ClearData { get; set; }
        public bool DeleteDatabase { get; set; }
        public bool DeleteLayout { get; set; }
        public string Title => "Clear Cache";

        public event Action<IDialogResult> RequestClose;

        public ClearCacheViewModel(IRegionManager regionManager, IDbContextFactory dbProvider)
        {
            _regionManager = regionManager;
            _dbContextProvider = dbProvider;
            
        }

        
        /// <summary>
        /// Closes the dialog without clearing anything.
        /// </summary>
        [RelayCommand]
        private void CloseDialog()
        {
            RequestClose?.Invoke(new DialogResult(ButtonResult.OK));
        }

        [RelayCommand]
        private async Task ClearCache()
        {
            // Requests are added in a fixed order, one per checked flag. For example, ClearVins
            // plus ClearData gives VIN_Detail then AppData.
            List<TableSyncRequest> syncRequests = new();
            if (ClearVins)
            {
                syncRequests.Add(new TableSyncRequest() { TableName = "VIN_Detail" });
            }

            if (ClearFastTurns)
            {
                syncRequests.Add(new TableSyncRequest() { TableName = "FastTurn_Detail" });
            }

            if (ClearOrders)
            {
                syncRequests.Add(new TableSyncRequest() { TableName = "Orders" });
            }

            if (ClearData)
            {
                syncRequests.Add(new TableSyncRequest() { TableName = "AppData" });
            }
            // The context is disposed when the method ends, after the delete has been awaited.
            using var db = _dbContextProvider.GetLocalContext();
            // If nothing is checked, an empty array is still passed.
            await DeleteLocalDataService.DeleteLocalData(db, syncRequests.ToArray());

            // The dialog is closed before the notification appears.
            RequestClose?.Invoke(new DialogResult(ButtonResult.OK));
            Notification.Show("Cache Cleared", "The cache has been cleared.");
        }
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }
        public void OnDialogOpened(IDialogParameters parameters)
        {
        }
    }
}
