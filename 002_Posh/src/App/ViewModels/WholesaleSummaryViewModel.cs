/*
 * Builds one summary row per wholesale allocation from the loaded vehicle details and keeps each
 * row's Entered total current as analyst counts change. LoadData fills the rows, stores the
 * details and subscribes to every commitment's PropertyChanged event. Clear unsubscribes from the
 * previously stored commitments before emptying the rows, so reloading does not leave handlers
 * attached to old data.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Posh.Messages;
using Posh.Orders;
using Prism.Navigation;

namespace Posh.App.ViewModels;

public class WholesaleSummaryViewModel : ObservableObject, IDestructible
{
    /// <summary>
    /// Holds the commitments that are currently subscribed, so Clear can detach from the same set.
    /// </summary>
    private WholesaleVehicleDetails details;

    public ObservableCollection<WholesaleSummary> Summaries { get; } = [];

    public void LoadData(WholesaleVehicleDetails details)
    {
        Clear();

        this.details = details;

        foreach (WholesaleOtdAllocation item in details.Allocations)
        {
            WholesaleSummary summary = new()
            {
                Allocation = item.Allocation,
                WholesaleVehicleName = item.WholesaleVehicleName,
                RegAllocVlCode = item.RegAllocVlCode,
                InWbdo = details.Commitments.Where(x => x.RegAllocVlCode == item.RegAllocVlCode).Sum(x => x.WbdoCommitmentCount),
                Entered = details.Commitments.Where(x => x.RegAllocVlCode == item.RegAllocVlCode).Sum(x => x.AnalystCommitmentCount),
                Updated = details.AllocationDownloadedOn,
            };
            Summaries.Add(summary);
        }

        foreach (WholesaleOtdCommitment commitment in details.Commitments)
        {
            commitment.PropertyChanged += CommitmentsChanged;
        }
    }

    private void CommitmentsChanged(object sender, PropertyChangedEventArgs e)
    {
        // Any property change on any commitment recomputes Entered for every row from the current
        // counts.
        IGrouping<string, WholesaleOtdCommitment>[] grps = details.Commitments.GroupBy(x => x.RegAllocVlCode).ToArray();

        foreach (WholesaleSummary summary in Summaries)
        {
            summary.Entered = grps.Where(x => summary.RegAllocVlCode == x.Key).SelectMany(x => x).Sum(x => x.AnalystCommitmentCount);
        }
    }

    public void Clear()
    {
        // Before the first load there are no subscriptions to remove, and no rows exist yet
        // either.
        if (details is null)
            return;

        foreach (WholesaleOtdCommitment commitment in details.Commitments)
        {
            commitment.PropertyChanged -= CommitmentsChanged;
        }

        Summaries.Clear();
    }

    public void Destroy()
    {
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }
}
