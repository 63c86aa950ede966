/*
 * Holds one order row whose editable values live in a FeaturesCollection, with most string
 * properties reading and writing an entry's CurrentValue. A row is built either for a new order
 * from a dealer vehicle, or from stored EntityValues whose fields, options and audit messages are
 * applied by Update. Entry change events from the collection are forwarded as this row's
 * PropertyChanged. SuspendNotifications and ResumeNotifications can batch those events so each
 * property name is raised once after the batch. CreateCopy starts a new row for another vehicle
 * and carries entries over from the source collection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml;
using Posh.Shared;
using Newtonsoft.Json;
using Posh.Core;
using Posh.Core.Entities;
using Precision.Common;

namespace Posh.Orders;

public class PofOrderRow : INotifyPropertyChanged, IEntity, IGarlavexOrderRefId
{
    /// <summary>
    /// Null while notifications flow normally; while suspended it collects property names, and as a
    /// set it drops repeats, so a property changed five times is raised once on resume, in no
    /// guaranteed order.
    /// </summary>
    HashSet<string> _changes = null;

    public event PropertyChangedEventHandler PropertyChanged;

    public FeaturesCollection Features { get; private init; }

    [JsonIgnore]
    public IEntryCollection Entries => Features;

    /// <summary>
    /// A leading "-" marks an id not yet given by the store, which IsNew tests; the vehicle
    /// constructor replaces this default with another "-"-prefixed Guid, and Update overwrites it
    /// with the stored id.
    /// </summary>
    public string GarlavexOrderRefId { get; set; } = $"-{Guid.NewGuid().ToString("N").ToUpper()}";

    public string TmpGarlavexOrderRefId { get; set; }

    public string VehicleKey { get; init; }

    public string VehicleName { get; init; }

    public int DealerID { get; init; }

    public string DealerCode { get; init; }

    public string DealerName { get; init; } = string.Empty;

    public string CreatedBy { get; set; }

    public string OrderTypeName { get; init; } = string.Empty;
    public string OrderType { get; init; } = string.Empty;
    public string OrderSource { get; init; } = string.Empty;
    public string Status { get; set; }
    public string PreviewStatus { get; init; } = string.Empty;
    public short ModelYear { get; init; }

    public DateTime UpdatedOn { get; set; }

    public DateTime? UpdatedTs { get; set; }

    public DateTime? CreatedOn { get; set; }

    public bool IsAnOlderOrder { get; private set; }

    public string Comment
    {
        get => Features.Comment.CurrentValue;
        set => Features.Comment.CurrentValue = value;
    }

    string message = string.Empty;

    /// <summary>
    /// Unlike the Features-backed properties, Message is kept on the row itself and raises its own
    /// change event only when the text actually differs.
    /// </summary>
    public string Message
    {
        get => message;
        set
        {
            if (value != message)
            {
                message = value;
                OnPropertyChanged(nameof(Message));
            }
        }
    }

    /// <summary>
    /// Exact, case-sensitive match on the OrderTypeName read from stored values; rows built from a
    /// vehicle keep the empty default and so are never retail.
    /// </summary>
    public bool IsARetail => OrderTypeName == "Retail";

    public bool Delete { get; set; }

    public string Entity
    {
        get => Features.EntityCode.CurrentValue;
        set => Features.EntityCode.CurrentValue = value;
    }

    public string Body
    {
        get => Features.Body.CurrentValue;
        set => Features.Body.CurrentValue = value;
    }

    public string OrderNumber
    {
        get => Features.OrderNumber.CurrentValue;
        set => Features.OrderNumber.CurrentValue = value;
    }

    public string Paint
    {
        get => Features.Paint.CurrentValue;
        set => Features.Paint.CurrentValue = value;
    }
    public string Pep
    {
        get => Features.Pep.CurrentValue;
        set => Features.Pep.CurrentValue = value;
    }
    public string Powertrain
    {
        get => Features.Powertrain.CurrentValue;
        set => Features.Powertrain.CurrentValue = value;
    }
   
    public string Priority
    {
        get => Features.Priority.CurrentValue; 
        set => Features.Priority.CurrentValue = value;
    }

    [JsonIgnore]
    public string Progress
    {
        get => Features.Progress.CurrentValue;
        set => Features.Progress.CurrentValue = value;
    }

    public string Trim
    {
        get => Features.Trim.CurrentValue;
        set => Features.Trim.CurrentValue = value;
    }

    public string Wheelbase
    {
        get => Features.Wheelbase.CurrentValue;
        set => Features.Wheelbase.CurrentValue = value;
    }

    [JsonIgnore]
    public OptionsDictionary Options => Features.Options;

    /// <summary>
    /// A null id also counts as new, through the ?? true fallback.
    /// </summary>
    public bool IsNew => GarlavexOrderRefId?.StartsWith("-") ?? true;

    /// <summary>
    /// Reaches any entry by its unique id, covering entries that have no named property on this
    /// row.
    /// </summary>
    [JsonIgnore]
    public string this[string uniqueId]
    {
        get => Features[uniqueId].CurrentValue;
        set => Features[uniqueId].CurrentValue = value;
    }

    public bool HasChanges => Features.HasChanges;

    public PofOrderRow(Data.IDealerVehicle vehicle)
    {
        Features = new FeaturesCollection();
        VehicleKey = vehicle.VehicleKey; 
        CreatedBy = AppSettings.Default.UsersName;
        DealerCode = vehicle.DealerCode;
        DealerID = vehicle.DealerID;
        VehicleName = vehicle.VehicleName;
        GarlavexOrderRefId = $"-{Guid.NewGuid().ToString()}";
        Status = "NEW";
        Progress = "NEW";
        UpdatedOn = DateTime.Now;
        ModelYear = (short)vehicle.Year;

        // Subscribing last means the Progress assignment above raises no row event.
        Features.PropertyChanged += Values_PropertyChanged;
    }

    public PofOrderRow(EntityValues values)
    {
        Features = new FeaturesCollection();
     

        // A missing DealerID becomes 0, but a present non-numeric value makes int.Parse throw
        // FormatException; ModelYear below follows the same pattern with its own fallback.
        DealerID = int.Parse(values.GetValue("DealerID") ?? "0");
        DealerCode = values.GetValue("DealerCode");
        DealerName = values.GetValue("DealerName");
        VehicleKey = values.GetValue("VehicleKey");
        VehicleName = values.GetValue("VehicleName");
        ModelYear = short.Parse(values.GetValue("ModelYear") ?? "2024");
        CreatedBy = values.GetValue("CreatedBy");
        OrderTypeName = values.GetValue("OrderTypeName");
        OrderType = values.GetValue("OrderType");
        OrderSource = values.GetValue("OrderSource");
        // Status is read from the "orderStatus" key, not "Status".
        Status = values.GetValue("orderStatus");
        PreviewStatus = values.GetValue("PreviewStatus");

        // Update runs before the Features subscription, so loading the stored values raises no
        // forwarded entry events.
        Update(values);

        Features.PropertyChanged += Values_PropertyChanged;
    }
   
    /// <summary>
    /// For a Feature whose PropertyName is "Options", the event is re-raised with that feature as
    /// sender and CurrentValue as the name, bypassing suspension; all other changes go through
    /// OnPropertyChanged and can be batched.
    /// </summary>
    private void Values_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (sender is Feature entry && entry.PropertyName == "Options")
            PropertyChanged?.Invoke(sender, new PropertyChangedEventArgs(nameof(Feature.CurrentValue)));
        else
            OnPropertyChanged(e.PropertyName);
    }
    public void OnPropertyChanged(string propertyName)
    {
        if (_changes != null)
            _changes.Add(propertyName);
        else
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    /// <summary>
    /// Calling this again while already suspended replaces the set, dropping names collected so
    /// far.
    /// </summary>
    public void SuspendNotifications() => _changes = new ();
    
    public void ClearChangeState() => Features.ClearChangeStates();

    public void ResumeNotifications()
    {
        if (_changes != null)
        {
            // The set is copied and _changes cleared before replay; otherwise each replayed
            // OnPropertyChanged would only add back into the set and nothing would be raised.
            var temp = _changes.ToArray();
            _changes = null;
            temp.ForEach(x => OnPropertyChanged(x));
        }
    }

    /// <summary>
    /// Copies timestamps and ids, then assigns every named field from whatever GetValueOrNull
    /// returns, so each entry is overwritten even when the entity lacks that field.
    /// </summary>
    public void Update(EntityValues entity)
    {
        UpdatedOn = entity.UpdatedOn;
        UpdatedTs = entity.UpdatedTs;

        GarlavexOrderRefId = entity.GarlavexOrderRefId;
        TmpGarlavexOrderRefId = entity.TmpGarlavexOrderRefId;
        CreatedOn = entity.CreatedOn;
       
        Body = entity.Fields.GetValueOrNull("Body");
        Entity = entity.Fields.GetValueOrNull("Entity");
        OrderNumber = entity.Fields.GetValueOrNull("OrderNumber"); 
        Paint = entity.Fields.GetValueOrNull("Paint");
        Pep = entity.Fields.GetValueOrNull("Pep");
        Powertrain = entity.Fields.GetValueOrNull("Powertrain");
        Priority = entity.Fields.GetValueOrNull("Priority");
        Progress = entity.Fields.GetValueOrNull("Progress");
        Trim = entity.Fields.GetValueOrNull("Trim");
        Wheelbase = entity.Fields.GetValueOrNull("Wheelbase");
        // Message is a plain field, so this raises PropertyChanged directly whenever the text
        // differs.
        Message = entity.Fields.GetValueOrNull("Message");
        Comment = entity.Fields.GetValueOrNull("Comment");
        // Options may be null on the entity; each key present is written into the matching option
        // entry.
        if (entity.Options != null)
        {
            foreach (var  option in entity.Options)
            {
                Options[option.Key].CurrentValue = option.Value;
            }
        }

        // Each audit failure is handed to the entry whose unique id it carries, which applies the
        // audit itself.
        foreach (var audit in entity.AuditFailureMessages)
        {
            Features[audit.UniqueId].Update(audit);
        }
    }

    /// <summary>
    /// Exposes the short ModelYear as text for IEntity.
    /// </summary>
    string IEntity.ModelYear => ModelYear.ToString();

    /// <summary>
    /// Builds a row for another vehicle, with a fresh "-" id and Status NEW, then copies in the
    /// entries returned by GetChanges(EntryState.None).
    /// </summary>
    public PofOrderRow CreateCopy(Data.IDealerVehicle vehicle)
    {
        var copy = new PofOrderRow(vehicle);

        var changes = Features.GetChanges(EntryState.None);

        foreach (var change in changes)
        {
            copy.Features.UpdateEntry(change);
        }
        // The copy already listens to its Features, so these resets raise PropertyChanged on it;
        // the source's order number and priority are never carried over.
        copy.Progress = "NEW";
        copy.OrderNumber = null;
        copy.Priority = null;
        return copy;
    }

    IEntityKeys IEntity.Keys => throw new NotImplementedException();
    /// <summary>
    /// The explicit IEntity members hand out the underlying entries rather than their string
    /// values.
    /// </summary>
    IEntry IEntity.Body => Features.Body;
    IEntry IEntity.EntityCode => Features.EntityCode;
    IEntry IEntity.OrderNumber => Features.OrderNumber;
    IEntry IEntity.Paint => Features.Paint;
    IEntry IEntity.Pep => Features.Pep;
    IEntry IEntity.Powertrain => Features.Powertrain;
    IEntry IEntity.Priority => Features.Priority;
    IEntry IEntity.Progress => Features.Progress;
    IEntry IEntity.Trim => Features.Trim;
    IEntry IEntity.Wheelbase => Features.Wheelbase;
    string IEntity.OrderProgress => Progress;
}
