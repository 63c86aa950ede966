/*
 * Keeps the list of wholesale commitments shown in the view and subscribes to each one's
 * CommitmentChanging event, broadcasting the resulting value collections as "Proposed" changes. It
 * also listens for UpdateOrderMessage and adjusts the analyst count on the single commitment that
 * the message values match. When several commitments match, the user picks one through a dialog.
 * LoadData, Clear and Destroy empty the list through Clear, so event handlers are detached in step
 * with the items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Serilog;

using CommunityToolkit.Mvvm.Messaging;
using Prism.Navigation;
using Prism.Services.Dialogs;

using Posh.Core;
using Posh.Data;
using Posh.Orders;
using Posh.Shared;

using Posh.App.Core;
using Posh.Messages;

namespace Posh.App.ViewModels
{
    class WholesaleCommitmentsViewModel : IDestructible, IRecipient<UpdateOrderMessage>
    {
        public ObservableCollection<WholesaleOtdCommitment> Commitments { get; } = new();

        readonly OrdersDataCache dataCache;

        readonly ILogger log;

        public WholesaleCommitmentsViewModel(OrdersDataCache cache)
        {
            log = Logging.ForContext(nameof(WholesaleCommitmentsViewModel));
            log.Information("View created");

            this.dataCache = cache;

            // RegisterAll subscribes this instance to UpdateOrderMessage through its IRecipient
            // interface, and Destroy undoes it.
            WeakReferenceMessenger.Default.RegisterAll(this);
        }
        /// <remarks>
        /// Always clear the commitments using this method so commitment counts are properly updated!
        /// </remarks>
        public void LoadData(WholesaleOtdCommitment[] commitments)
        {
            // Clearing first detaches the handlers from the previous items, so reloading does not
            // leave them wired twice.
            Clear();

            foreach (WholesaleOtdCommitment c in commitments)
            {
                Commitments.Add(c);
                c.CommitmentChanging += CommitmentChanging;
                c.SetValidationResults();
            }

            EntryValueCollection[] results = Commitments.Convert();

            // An empty conversion sends nothing.
            if (results.Any())
            {
                NotifyFastTurnOrdersChangedMessage.Send(results, "Proposed");
            }
        }
        /// <summary>
        /// Retrieved and update all changed commitment counts
        /// </summary>
        public void AuditResults(WholesaleOtdCommitment[] results)
        {
            foreach (var commitment in Commitments)
            {
                // Commitments are matched by Entity. If results holds several with the same
                // Entity, the first one wins, and a commitment with no match has its count reset
                // to 0.
                var audit = results.FirstOrDefault(x => x.Entity == commitment.Entity);

                //  Use current values, OR set to zero
                commitment.WbdoCommitmentCount = audit?.WbdoCommitmentCount ?? 0;

                commitment.SetValidationResults();
            }
        }
        /// <remarks>
        /// The viewmodel should always return an update. Each 'senderviewmodel' should be able to handle it's own messages.
        /// </remarks>
        private void CommitmentChanging(object? sender, CommitmentChangingEventArgs e)
        {
            // While the change is broadcast, this instance is not registered for
            // UpdateOrderMessage, so such a message sent during the broadcast never reaches
            // Receive.
            WeakReferenceMessenger.Default.Unregister<UpdateOrderMessage>(this);

            WholesaleOtdCommitment commit = (WholesaleOtdCommitment)sender!;

            EntryValueCollection[] ecs = commit.CreateValueCollection(e.OldValue, e.NewValue);

            if (ecs.Any())
            {
                NotifyFastTurnOrdersChangedMessage.Send(ecs, "Proposed");
            }

            WeakReferenceMessenger.Default.Register<UpdateOrderMessage>(this);

            //  Don't run OTR for new rows
            if (e.NewValue > 0)
            {
                dataCache.EntityEvaluator.EvaluateOrders(commit.Features);
            }
        }
        /// <summary>
        /// Update Counts
        /// </summary>
        public void Receive(UpdateOrderMessage message)
        {
            ThrowIfInvalid(message.Value);

            WholesaleOtdCommitment w = SelectCommitment(message.Value);

            //  Handle Errors & Revert
            int stateAdjust = message.Value.Any(x => x.ChangeState == EntryState.Valid) ? 1 : -1;

            //  Whether valid or not keep track!
            w.AnalystCommitmentCount = System.Math.Max(0, w.AnalystCommitmentCount + stateAdjust);
        }
        private void ThrowIfInvalid(EntryValue[] values)
        {
            // Any property name other than Entity, Body or Powertrain rejects the whole message,
            // while an empty array passes.
            var invalid = values.Select(x => x.PropertyName).Where(x =>
            {
                return x != "Entity" &&
                    x != "Body" &&
                    x != "Powertrain";
            })
            .ToArray();

            if (invalid.Any())
            {
                throw new PoshException("Invalid Selection", new string[] { "Please select an Entity, Body, or Powertrain." });
            }
        }
        private WholesaleOtdCommitment SelectCommitment(EntryValue[] values)
        {
            WholesaleOtdCommitment[] wcs = Commitments.Where(x => x.IntersectsWith(values)).ToArray();

            if (wcs.Length == 1)
            {
                return wcs.First();
            }

            //  Aggregation found no match, throw exception
            if (wcs.Length == 0)
            {
                PoshException ex = new("Invalid Selection", Array.Empty<string>());
                ex.Messages = new List<string>() { "Cannot find matching commitment" };
                // ToDictionary throws if two values share a PropertyName.
                ex.Content = values.ToDictionary(x => x.PropertyName, x => new List<string>() { x.Value });

                throw ex;
            }

            //  Commitment is ambiguous and needs to be manually selected
            DialogParameters p = new();
            p.Add("Commitments", wcs);

            WholesaleOtdCommitment? selection = default;

            // The code relies on the callback having run by the time ShowDialog returns, since
            // selection is read right after it.
            InsultGenerator.DialogService.ShowDialog("PickEntityDialog", p, r =>
            {
                selection = r.Parameters.GetValue<WholesaleOtdCommitment>("Selection");
            });

            return selection!;
        }
        public void Clear()
        {
            // Handlers are removed before the list is cleared, while the items can still be
            // reached.
            foreach (var w in Commitments) { w.CommitmentChanging -= CommitmentChanging; }

            Commitments.Clear();
            NotifyFastTurnOrdersChangedMessage.SendMessageToClear();
        }
        public void Destroy()
        {
            log.Information("View Destroyed");

            Clear();
            WeakReferenceMessenger.Default.UnregisterAll(this);
        }
    }
}
