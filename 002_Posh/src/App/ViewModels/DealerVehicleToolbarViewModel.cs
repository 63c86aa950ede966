/*
 * Drives the dealer and vehicle picker toolbar and keeps the chosen dealer, vehicle and specialty
 * in step with AppSettings. Dealers is copied from the shared state and gains any dealers later
 * added there. Choosing a dealer stores its ID and reloads that dealer's vehicles. Choosing a
 * vehicle narrows and picks its specialty configs, stores the vehicle in shared state and
 * broadcasts the change. LoadData refreshes tables, clears the fast-turn loader and sends load
 * messages before it may launch the browser window.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Posh.Data;
using Posh.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Prism.Navigation;
using Posh.Core;
using Posh.App.Core;
using Posh.Messages;
using CommunityToolkit.Mvvm.Messaging;

namespace Posh.App.ViewModels
{
    public partial class DealerVehicleToolbarViewModel : ObservableObject, IDestructible
    {
        private readonly Serilog.ILogger log = Logging.ForContext("DealerVehicleToolbarViewModel");
        private bool _isEnabled;
        public ObservableCollection<SimpleDealer> Dealers { get; init; } = new();
        /// <summary>
        /// The getter reads AppSettings.Default directly, so the setter writes the setting as well;
        /// the backing field only feeds SetProperty's change check and notification.
        /// </summary>
        public bool? PreserveBrowserWindow
        {
            get => AppSettings.Default.PreserveBrowserWindow;
            set
            {
                SetProperty(ref _preserveBrowserWindow, value);
                AppSettings.Default.PreserveBrowserWindow = value;
            }
        }

        private bool? _preserveBrowserWindow;

        public bool IsEnabled
        {
            get => _isEnabled;
            set { SetProperty(ref _isEnabled, value); }
        }

        private readonly Posh.FastTurns.FastTurnLoaderService fastTurnLoaderService;

        public DealerVehicleToolbarViewModel(ITableSyncService tableSyncService, Posh.FastTurns.FastTurnLoaderService fastTurnLoaderService)
        {
            // Dealers is a copy of the shared list, so the CollectionChanged handler below has to
            // add later arrivals itself.
            this.Dealers = new(AppSettings.State.Dealers);
            this._AllVehicles = AppSettings.State.AllVehicles;
            this._allSpecialtyConfigs = AppSettings.State.AllSpecialties;

            //Load Active Vehicle
            AppSettings.State.Dealers.CollectionChanged += Dealers_CollectionChanged;
            // With no dealers yet, choosing the active dealer is deferred through
            // WaitForEventsToStop on the shared list; otherwise it runs at once.
            if (this.Dealers.Count == 0)
                AppSettings.State.Dealers.WaitForEventsToStop(SetActiveDealer, autoDispose: true);
            else
                SetActiveDealer();

            this.tableSyncService = tableSyncService;
            this.fastTurnLoaderService = fastTurnLoaderService;
            WeakReferenceMessenger.Default.Register<ChangeSelectedVehicleMessage>(this, Receive);
        }

        private void Dealers_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Invoke is synchronous and re-enters this handler on the UI thread, where the bound
            // collection must be changed.
            if (Application.Current.Dispatcher.CheckAccess() == false)
            {
                Application.Current.Dispatcher.Invoke(() => Dealers_CollectionChanged(this, e));
                return;
            }

            // Only additions are mirrored; removals and resets leave Dealers as it is. The HashSet
            // drops dealers already present, so a repeated dealer is added once.
            if (e.NewItems?.Count > 0)
            {
                var list = new HashSet<SimpleDealer>(e.NewItems.Cast<SimpleDealer>());
                list.ExceptWith(this.Dealers);
                foreach (SimpleDealer dealer in list)
                {
                    this.Dealers.Add(dealer);
                }
            }
        }

        /// <summary>
        /// Falls back to the first dealer when no ID is stored. For example, stored ID 0 and a
        /// first dealer with ID 7 make 7 current and that dealer active. With no dealers the ID
        /// stays 0, and nothing is set or sent.
        /// </summary>
        private void SetActiveDealer()
        {
            if (AppSettings.Default.CurrentDealerID == 0)
            {
                AppSettings.Default.CurrentDealerID = Dealers.FirstOrDefault()?.DealerID ?? 0;
            }
            if (AppSettings.Default.CurrentDealerID != 0)
            {
                var dealer = Dealers.FirstOrDefault(x => x.DealerID == AppSettings.Default.CurrentDealerID);
                if (dealer is not null)
                    ActiveDealer = dealer;

                // Sent whenever an ID is set, even when no listed dealer matches it.
                DealerVehicleChangedMessage.Send(DealerVehicle.Default);
            }
        }

        private IDealerVehicle[] _DealerVehicles = Array.Empty<IDealerVehicle>();

        public IDealerVehicle[] Vehicles
        {
            get
            {
                // Sorted by VehicleName on every read, so each read returns a new array.
                return _DealerVehicles.OrderBy(x => x.VehicleName).ToArray();
            }
            set { SetProperty(ref _DealerVehicles, value); }
        }

        private SpecialtyConfig[] activeVehicleSpecialtyConfigs;

        public SpecialtyConfig[] ActiveVehicleSpecialtyConfigs
        {
            get => this.activeVehicleSpecialtyConfigs;
            set
            {
                // Runs only on a real change: it picks the config flagged IsSelected, else the
                // IsDefault one, else null.
                if (SetProperty(ref activeVehicleSpecialtyConfigs, value))
                {
                    //Set Specialty to Default or Selected
                    this.SelectedSpecialtyConfig = value.FirstOrDefault(x => x.IsSelected) ?? value.FirstOrDefault(x => x.IsDefault);
                }
            }
        }

        public SpecialtyConfig SelectedSpecialtyConfig
        {
            get => selectedSpecialtyConfig;
            set
            {
                if (value is not null)
                {
                    //Clear selected specialty if vehicles match
                    if (selectedSpecialtyConfig is not null && value.VehicleName == selectedSpecialtyConfig.VehicleName)
                    {
                        selectedSpecialtyConfig.IsSelected = false;
                    }

                    value.IsSelected = true;
                }

                // Runs before the change check, so it happens even when value equals the current
                // selection; it relies on ActiveVehicle already being set.
                ActiveVehicle.SelectedSpecialty = value;

                if (SetProperty(ref selectedSpecialtyConfig, value) && value is not null)
                {
                    this.log.Information("Using Specialty {Specialty}", value.SpecialtyVehicleName);
                }
            }
        }

        private readonly BulkObservableCollection<SpecialtyConfig> _allSpecialtyConfigs = new();
        private SpecialtyConfig selectedSpecialtyConfig;

        public SimpleDealer ActiveDealer
        {
            get => _ActiveDealer;
            set
            {
                SetProperty(ref _ActiveDealer, value);
                if (_ActiveDealer is not null)
                    AppSettings.Default.CurrentDealerID = _ActiveDealer.DealerID;
                LoadDealerVehicles();
            }
        }

        private SimpleDealer _ActiveDealer;

        public IDealerVehicle ActiveVehicle
        {
            get => _ActiveVehicle;
            set
            {
                if (value is null)
                {
                    return;
                }
                // Any non-null vehicle enables the toolbar, raising IsEnabled through its backing
                // field.
                SetProperty(ref _isEnabled, true, nameof(IsEnabled));
                // On a real change, the specialties are narrowed to configs with the same
                // VehicleName, and that assignment then picks the selected specialty.
                if (SetProperty(ref _ActiveVehicle, value))
                {
                    ActiveVehicleSpecialtyConfigs = _allSpecialtyConfigs.Where(x => x.VehicleName == value.VehicleName).ToArray();
                    AppSettings.State.ActiveDealerVehicle = value;

                    DealerVehicleChangedMessage.Send(value);

                    this.log.Information("Using Vehicle {Specialty}", value.VehicleName);
                }
            }
        }

        private readonly BulkObservableCollection<IDealerVehicle> _AllVehicles;
        private IDealerVehicle _ActiveVehicle;

        private void LoadDealerVehicles()
        {
            if (_ActiveDealer == null)
                return;

            // Kept so the same vehicle, matched by VehicleKey, stays chosen when the new dealer
            // also has it.
            var selectedVehicle = _ActiveVehicle;

            this.Vehicles = _AllVehicles.Where(x => x.DealerID == _ActiveDealer.DealerID).OrderBy(x => x.VehicleName).ToArray();

            if (this.Vehicles.FirstOrDefault(x => x.VehicleKey == selectedVehicle?.VehicleKey) is IDealerVehicle vehicle)
            {
                this.ActiveVehicle = vehicle;
            }
            else
            {
                // The ActiveVehicle setter ignores null, so the previous vehicle stays active when
                // the new dealer lacks it.
                this.ActiveVehicle = null;
            }
            
            this.log.Information("ActiveVehicle {ActiveVehicle}", this.ActiveVehicle);
            OnPropertyChanged("Vehicles");
        }

        private readonly ITableSyncService tableSyncService;

        [RelayCommand]
        public async Task LoadData()
        {
            // Awaited first, so the clearing and messages below run only after the table check
            // completes.
            await this.tableSyncService?.CheckForTableUpdates();

            this.fastTurnLoaderService.Clear();

            //Send to all View Models that can receive a message
            StrongReferenceMessenger.Default.Send(new LoadDataMessage(this._ActiveVehicle), "LoadVitalData");
            // After the LoadVitalData token send above, the same message goes to the strong
            // messenger's default channel and to the weak messenger; each send reaches only
            // recipients registered on that channel.
            StrongReferenceMessenger.Default.Send(new LoadDataMessage(this._ActiveVehicle));
            WeakReferenceMessenger.Default.Send(new LoadDataMessage(this._ActiveVehicle));

            //Launch Wbdo window
            if (PreserveBrowserWindow is not null)
            {
                // A null setting skips the launch; otherwise its value is passed as the preserve
                // flag for the active vehicle.
                Services.WbdoLauncherService.LaunchWbdoForDealerVehicle(_ActiveVehicle, PreserveBrowserWindow.Value);
            }
        }

        public void Receive(object recipent, ChangeSelectedVehicleMessage message)
        {
            throw new ApplicationException("Doh! the Developers forgot that this will create a deadlock. Let 'em know");
        }

        public void Destroy()
        {
            // Removes only the weak messenger registration made in the constructor.
            WeakReferenceMessenger.Default.UnregisterAll(this);
        }
    }
}
