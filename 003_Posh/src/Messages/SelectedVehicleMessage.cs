/*
 * Messages about the chosen dealer vehicle: one carries a vehicle to load data for, one asks for a
 * change by dealer ID and vehicle name, and one announces the new vehicle.
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;

using Posh.Data;

namespace Posh.Messages;

public class LoadDataMessage : ValueChangedMessage<IDealerVehicle>
{
    public LoadDataMessage(IDealerVehicle value) : base(value) { }
}

public class ChangeSelectedVehicleMessage
{
    public int DealerID { get; init; }
    public string VehicleName { get; init; }
    public ChangeSelectedVehicleMessage(int dealerID, string vehicleName)
    {
        DealerID = dealerID;
        VehicleName = vehicleName;
    }
    public static void Send(int dealerID, string vehicleName)
    {
        var m = new ChangeSelectedVehicleMessage(dealerID, vehicleName);
        WeakReferenceMessenger.Default.Send(m);
    }
}

public class DealerVehicleChangedMessage
{
    public bool IsVehicleSet => DealerVehicle is not null;
    /// <summary>
    /// A null vehicle means none is set, which IsVehicleSet reports as false.
    /// </summary>
    public IDealerVehicle DealerVehicle { get; init; } = null;

    public static void Send(IDealerVehicle dealerVehicle)
    {
        var m = new DealerVehicleChangedMessage { DealerVehicle = dealerVehicle };
        WeakReferenceMessenger.Default.Send(m);
        // The same instance goes to both messengers, so recipients registered on either one
        // receive it.
        StrongReferenceMessenger.Default.Send(m);
    }
}
