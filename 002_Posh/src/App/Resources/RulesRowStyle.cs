/*
 * Chooses a row style for each rule in a list from how that rule fared in the currently selected
 * order. The constructor subscribes to the weak messenger, and each SelectedOrderChangedMessage
 * replaces the stored feature collection. SelectStyle first returns DisabledStyle for disabled
 * rules, then looks up the rule's outcome in that collection. Destroy removes the subscription.
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using Posh.Data;
using Posh.Messages;
using Posh.Orders;
using Prism.Navigation;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Posh.App.Resources
{
    /// <summary>
    /// Style row background that failed rule validation.
    /// </summary>
    public class RulesRowStyle : StyleSelector, IRecipient<SelectedOrderChangedMessage>, IDestructible
    {

        /// <summary>
        /// Set only by Receive, so it stays null until the first selection message arrives, and
        /// until then enabled rules get no style.
        /// </summary>
        FeaturesCollection featuresCollection;

        public RulesRowStyle()
        {
            // RegisterAll subscribes every IRecipient interface this class implements, which here
            // is only SelectedOrderChangedMessage.
            WeakReferenceMessenger.Default.RegisterAll(this);
        }

        public Style ErrorStyle { get; set; }
        public Style WarnStyle { get; set; }
        public Style AddStyle { get; set; }
        public Style DisabledStyle { get; set; }

        public void Receive(SelectedOrderChangedMessage message)
        {
            featuresCollection = message.Value;
        }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is ObservableRule rule)
            {

                // Because this check runs before the null check, disabled rules are styled even
                // before any order is selected.
                if (rule.IsEnabled == false)
                {
                    return DisabledStyle;
                }

                if (featuresCollection  == null)
                {
                    return null;
                }

                // The outcome's ExpectationID is matched against the rule's RulesRuleID, and if
                // several match, the first one wins.
                var outcome = featuresCollection.ActiveRules.FirstOrDefault(x => x.ExpectationID == rule.RulesRuleID);
                if (outcome == null || outcome.IsValid )
                {
                    return null;
                }

                // Two states share WarnStyle, and any state not listed here returns null, which
                // leaves the default row style.
                switch (outcome.State)
                {
                    case ValidationStates.RULE_ERROR:
                        return ErrorStyle;
                    case ValidationStates.EXTERNAL_RESPONSE:
                        return WarnStyle;
                    case ValidationStates.COMPLIANCE_WARN:
                        return WarnStyle;
                    case ValidationStates.PROPOSED_ADD:
                        return AddStyle;
                }

                return null;
            }

            return null;
        }

        public void Destroy()
        {
            WeakReferenceMessenger.Default.UnregisterAll(this);
        }
    }
}
