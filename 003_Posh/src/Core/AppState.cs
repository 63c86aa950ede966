/*
 * Keeps shared runtime state that is not saved: demo mode, the loaded dealers, vehicles and
 * specialty configurations, the active vehicle and a few view flags. SetDealerVehicles refills the
 * three lists from one load and derives the dealer list from the vehicles.
 */
using System.IO;
using System.Linq;

using CommunityToolkit.Mvvm.ComponentModel;

using Posh.Data;

using Precision.Common;

namespace Posh.Core;

public partial class AppState : ObservableObject
{
	private string localDbPath = string.Empty;

	[ObservableProperty]
	private bool isDemoModeEnabled = false;

	public BulkObservableCollection<SimpleDealer> Dealers { get; } = new();
	public BulkObservableCollection<IDealerVehicle> AllVehicles { get; } = new();
	public BulkObservableCollection<SpecialtyConfig> AllSpecialties { get; } = new();

	public string LocalDbPath
	{
		get
		{
			// Until a path is set, it is rebuilt from the settings folder on every read, so it
			// follows a switch of demo mode.
			if (localDbPath.IsNotNullOrEmpty())
				return localDbPath;

			return Path.Combine(AppSettings.ApplicationDataDirectory, PoshDbContext.DbName);
		}
		set => localDbPath = value;
	}

	public IDealerVehicle ActiveDealerVehicle { get; set; } = DealerVehicle.Default;

	public bool Orders_IsWholesaleView { get; set; }

	public NetworkStatus NetworkState { get; set; } = new();

	public HashSet<int> DisabledRuleIDs { get; } = new();
	public bool ShowExtraFastTurnColumns = false;

	public void SetDealerVehicles(IDealerVehicle[] _vehicles, SpecialtyConfig[] specialties)
	{
		// Example: two vehicles of dealer 5 with division and dealer codes B+100 and A+200 give
		// one dealer, named after the first vehicle, with codes A200 and B100. The dealers are
		// then sorted by name.
		SimpleDealer[] dealerVehicles = (_vehicles.GroupBy(x => x.DealerID).Select(x => new SimpleDealer()
		{
			DealerID = x.Key,
			DealerName = x.First().DealerName,
			DealerCodes = x.OrderBy(c => c.DivisionCode).Select(e => e.DivisionCode + e.DealerCode).Distinct().ToArray()
		})).OrderBy(x => x.DealerName).ToArray();

		// Each list is cleared before it is refilled, so a call replaces earlier data instead of
		// merging with it.
		this.AllVehicles.Clear();
		this.AllVehicles.AddRange(_vehicles);

		Dealers.Clear();
		Dealers.AddRange(dealerVehicles);

		AllSpecialties.Clear();
		AllSpecialties.AddRange(specialties);
	}
}
