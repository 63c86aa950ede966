using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using Prism.Navigation;
using Prism.Regions;

namespace Posh.App.ViewModels;

/// <summary>
/// The orders pane (OrdersView?view=…): shows the order screen its "view" parameter names
/// (NavigationNames.ORDERS_POF_VIEW, ORDERS_WHOLESALE_VIEW or ORDERS_EV_POF_VIEW) in its region. A
/// later navigation with the same view comes back to this pane; closing the pane ends its screen.
/// </summary>
public partial class PofShellViewModel : ObservableObject, INavigationAware, IDestructible
{
    public const string RegionName = "OrdersRegion";

    private readonly IRegionManager regionManager;
    private IRegion region;

    public PofShellViewModel(IRegionManager regionManager)
    {
        this.regionManager = regionManager;
    }

    /// <summary>
    /// The navigation name of the screen shown; null until the first navigation.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Title), nameof(SerializationTag))]
    private string view;

    public string Title => View switch
    {
        NavigationNames.ORDERS_WHOLESALE_VIEW => "Wholesale",
        NavigationNames.ORDERS_EV_POF_VIEW => "EV Orders",
        _ => "Proposed Orders",
    };

    public string SerializationTag => $"{NavigationNames.ORDERS_VIEW}?view={View}";

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (View is not null)
        {
            return;
        }

        View = navigationContext.Parameters["view"]?.ToString() ?? NavigationNames.ORDERS_POF_VIEW;
        // The pane's region was made with the pane, just before this first navigation.
        region = regionManager.Regions[RegionName];
        regionManager.RequestNavigate(RegionName, View);
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return View?.Equals(navigationContext.Parameters["view"]) ?? false;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void Destroy()
    {
        foreach (var screen in region?.Views.ToArray() ?? [])
        {
            ((screen as FrameworkElement)?.DataContext as IDestructible)?.Destroy();
            region.Remove(screen);
        }
    }
}
