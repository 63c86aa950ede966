/*
 * Observable summary of a wholesale vehicle's allocation. Remaining is the allocation minus the
 * entered count, treating a missing allocation as zero; only setting Entered raises change
 * notices, including one for Remaining.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Posh.Orders;

public class
    WholesaleSummary : ObservableObject
{
    private int entered;

    public string WholesaleVehicleName { get; set; } = string.Empty;

    public string RegAllocVlCode { get; set; } = string.Empty;

    public short? Allocation { get; set; }

    public int Remaining => (Allocation ?? 0) - Entered;

    public DateTime? Updated { get; set; }

    public int Entered
    {
        get => entered;
        set
        {
            if (SetProperty(ref entered, value))
            {
                OnPropertyChanged(nameof(Remaining));
            }
        }
    }

    public int InWbdo { get; set; }

    public string Status { get; set; }
}
