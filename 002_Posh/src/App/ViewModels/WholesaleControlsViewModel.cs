/*
 * Keeps the list of wholesale controls in step with Proposed fast-turn entries by adjusting each
 * control's selection count as entity entries are added or removed. The constructor registers the
 * view model with the weak messenger, and Destroy unregisters it.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Posh.App.Core;
using Posh.Core;
using Posh.Messages;
using Posh.Orders;
using Prism.Navigation;

namespace Posh.App.ViewModels;

public class WholesaleControlsViewModel : ObservableObject, IDestructible, IRecipient<NotifyFastTurnOrdersChangedMessage>
{
    public ObservableCollection<WholesaleOtdControls> WholesaleControls { get; } = [];

    public WholesaleControlsViewModel()
    {
        WeakReferenceMessenger.Default.RegisterAll(this);
    }

    public void LoadData(WholesaleOtdControls[] controls)
    {
        // Clearing first means repeated loads replace the list rather than appending to it.
        Clear();
        foreach (WholesaleOtdControls control in controls) WholesaleControls.Add(control);
    }

    public void Clear()
    {
        WholesaleControls.Clear();
    }

    public void Destroy()
    {
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }

    public void Receive(NotifyFastTurnOrdersChangedMessage message)
    {
        // Clear-all messages and any property other than Proposed leave the counts unchanged.
        if (message.ClearAll || message.FastTurnProperty != FastTurnProperty.Proposed.ToString())
            return;

        // Only the Entity value of each entry matters here, which matches the name set by
        // CreateEntryValueCollection.
        EntryValue[] values = message.Entries.SelectMany(x => x.EntryValues).Where(x => x.PropertyName == nameof(WholesaleOtdCommitment.Entity)).ToArray();
        for (int i = 0; i < values.Length; i++)
        {
            EntryValue v = values[i];
            foreach (WholesaleOtdControls c in WholesaleControls.Where(x => x.Entities.Contains(v.Value)))
            {
                // An entity listed by several controls adjusts each of them, and any state other
                // than Added counts as a removal.
                c.SelectionCount += v.ChangeState == EntryState.Added ? 1 : -1;
            }
        }
    }
}
