/*
 * Shows a RefreshOrdersService's progress in a widget: the counts are read live from the service,
 * the percentages are derived from them, and StopRefresh asks the service to stop.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Posh.Orders;
using System.Windows;

namespace Posh.App.ViewModels
{
    public partial class OrderProgressWidgetViewModel : ObservableObject
    {

        public RefreshOrdersService RefreshService { get; init; }

        [ObservableProperty]
        bool isBusy;

        public OrderProgressWidgetViewModel(RefreshOrdersService service)
        {
            this.RefreshService = service;
            // The counts below are the service's, so each of its changes is a change of them all.
            service.PropertyChanged += (_, _) => OnPropertyChanged(string.Empty);
            // Each audited batch adds its passed and failed orders to the service's counts.
            service.Refreshing += (_, e) => Application.Current.Dispatcher.Invoke(() => service.RefreshUI(e));
        }

        public int PendingOrderCount
        {
            get => this.RefreshService.RemainingCount;
        }

        public int SuccessOrderCount
        {
            get => this.RefreshService.SuccessCount;
        }

        public int FailedOrderCount
        {
            get => this.RefreshService.FailedCount;
        }

        public double PercentCompleted
        {
            // For example, a total of 200 with 50 remaining gives 150 / 200 = 0.75; with a total
            // of 0 the double division yields NaN instead of throwing.
            get => (double)(this.RefreshService.TotalCount - this.RefreshService.RemainingCount) / this.RefreshService.TotalCount;
        }

        public int Completed
        {
            get => this.RefreshService.TotalCount - this.RefreshService.RemainingCount;
        }

        public double SuccessPercent
        {
            // For example, 120 successes out of 200 give 0.6; FailedPercent below divides the same
            // way.
            get => (double)this.SuccessOrderCount / this.RefreshService.TotalCount;
        }

        public double FailedPercent
        {
            get => (double)this.FailedOrderCount / this.RefreshService.TotalCount;
        }

        [RelayCommand]
        public void StopRefresh()
        {
            this.RefreshService.Stop();
        }
    }
}
