using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using Posh.Core;
using Posh.Vin;

namespace Posh.Data;

/// <summary>
/// A row of the VIN list: a copy of a VIN detail record that raises PropertyChanged, or an order
/// shown as a row (IsAnEntity). Its id is its VIN, so orders match it.
/// </summary>
public partial class VINDetail : ObservableObject, IGarlavexOrderRefId
{
    [ObservableProperty] private string available;
    [ObservableProperty] private string vIN;
    [ObservableProperty] private string orderType;
    [ObservableProperty] private string orderNumber;
    [ObservableProperty] private string status;
    [ObservableProperty] private int? daysOnLotNumber;
    [ObservableProperty] private int modelYear;
    [ObservableProperty] private string entity;
    [ObservableProperty] private string body;
    [ObservableProperty] private string pep;
    [ObservableProperty] private string powertrain;
    [ObservableProperty] private string paint;
    [ObservableProperty] private string trim;
    [ObservableProperty] private string wheelbase;
    [ObservableProperty] private string navigation;
    [ObservableProperty] private string roof;
    [ObservableProperty] private string wheels;
    [ObservableProperty] private string tow;
    [ObservableProperty] private string axle;
    [ObservableProperty] private string tires;
    [ObservableProperty] private string emission;
    [ObservableProperty] private string option1;
    [ObservableProperty] private string option2;
    [ObservableProperty] private string option3;
    [ObservableProperty] private string package1;
    [ObservableProperty] private string package2;
    [ObservableProperty] private string package3;
    [ObservableProperty] private string extra;
    [ObservableProperty] private DateTime? soldDate;
    [ObservableProperty] private DateTime? scheduledDate;
    [ObservableProperty] private DateTime? productionDate;
    [ObservableProperty] private DateTime? shipDate;
    [ObservableProperty] private DateTime? arrivalDate;
    [ObservableProperty] private int? daysAgoSold;
    [ObservableProperty] private string priorDealer;
    [ObservableProperty] private string trade;
    [ObservableProperty] private string orderSource;

    /// <summary>
    /// The program's brush for the row (VinBrushes); null for the default background.
    /// </summary>
    [ObservableProperty] private object backgroundColor;

    public bool IsAnEntity { get; set; }

    public VINDetail() { }

    public VINDetail(VINDetailRecord record) => JsonConvert.PopulateObject(JsonConvert.SerializeObject(record), this);

    public VINDetail(IDealerVehicle v) => ModelYear = v.Year;

    string IGarlavexOrderRefId.GarlavexOrderRefId => VIN;

    string IGarlavexOrderRefId.TmpGarlavexOrderRefId => null;

    /// <summary>
    /// Sets the property the entry names from its text (an empty text clears it); false when there
    /// is no such writable property or the text does not fit its type.
    /// </summary>
    public bool TryUpdateProperty(EntryValue entry)
    {
        var info = GetType().GetProperty(entry.PropertyName);
        if (info is null || !info.CanWrite)
            return false;
        var converter = TypeDescriptor.GetConverter(info.PropertyType);
        if (entry.Value is not null && !converter.IsValid(entry.Value))
            return false;
        info.SetValue(this, entry.Value is null ? null : converter.ConvertFromInvariantString(entry.Value));
        return true;
    }

    /// <summary>
    /// Puts an option code in the column the other rows hold it in; false for a code they don't
    /// hold, or hold only in Extra.
    /// </summary>
    public bool TryUpdateOptionProperty(EntryValue entry, HashSet<VinConverter.TemplateValueMap> valueToPropertyNameMap) =>
        valueToPropertyNameMap.TryGetValue(new VinConverter.TemplateValueMap(null, entry.Value), out var map)
        && map.PropertyName != nameof(Extra)
        && TryUpdateProperty(new EntryValue(map.PropertyName, entry.Value));
}
