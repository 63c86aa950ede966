/*
 * Groups the rules grid of a RadGridView by how each rule relates to the selected order. A
 * selection message switches which order's PropertyChanged is observed and refreshes at once.
 * After that, each property change restarts a one-shot 100 ms timer, and when the timer fires the
 * refresh runs on the UI thread. A refresh reads the order's active rules into two ID arrays and
 * rebuilds the grid's single group descriptor from them.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Xaml.Behaviors;
using Posh.Core;
using Posh.Data;
using Posh.Messages;
using Prism.Regions;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Unity;

namespace Posh.Orders.Resources;

public class RulesHighlightBehavior : Behavior<RadGridView>
{
    /// <summary>
    /// ActiveRuleIDs holds the qualifying rules that are not valid, so it is always a subset of
    /// QualifyingRuleIDs; both start empty and are replaced whole on each refresh.
    /// </summary>
    public int[] ActiveRuleIDs = Array.Empty<int>();
    public int[] QualifyingRuleIDs = Array.Empty<int>();

    private const int TimerDueTime = 100;
    private readonly object _timerLock = new object();
    private readonly Timer _propertyChangedTimer;
    private FeaturesCollection currentRow;
    private const string APPLICABLE = "Applies To Selected Order";
    private const string ACTIVE = "Active On Selected Order";
    private const string DISABLED = "You Disabled";

    public RulesHighlightBehavior()
    {
        // A due time and period of -1 create the timer stopped; it starts only when an order
        // property changes.
        this._propertyChangedTimer = new Timer(this.OnPropertyChangedTimerElapsed, null, -1, -1);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        // A new selection refreshes at once, without the timer delay.
        WeakReferenceMessenger.Default.Register<SelectedOrderChangedMessage>(this, (s, o) =>
        {
            OnSelectedOrderChanged(o.Value);
        });
    }

    private void OnSelectedOrderChanged(FeaturesCollection features)
    {
        TrackOrder(features);
        UpdateRulesView();
    }

    protected override void OnDetaching()
    {
        // Undoes everything that attaching and tracking set up: the message registration, the
        // order subscription and the timer.
        WeakReferenceMessenger.Default.UnregisterAll(this);
        if (currentRow is not null)
        {
            currentRow.PropertyChanged -= Order_PropertyChanged;
        }
        _propertyChangedTimer.Dispose();
        base.OnDetaching();
    }

    /// <summary>
    /// Moves the PropertyChanged subscription from the previous order to the new one, so only the
    /// selected order triggers refreshes.
    /// </summary>
    private void TrackOrder(FeaturesCollection features)
    {
        if (currentRow is not null)
        {
            currentRow.PropertyChanged -= Order_PropertyChanged;
        }
        currentRow = features;
        features.PropertyChanged += Order_PropertyChanged;
    }

    private void Order_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        lock (_timerLock)
        {
            // Each change pushes the due time back to 100 ms, so a burst of five changes within
            // 100 ms yields one refresh, 100 ms after the last one.
            _propertyChangedTimer.Change(TimerDueTime, -1);
        }
    }

    private void OnPropertyChangedTimerElapsed(object state)
    {
        // Timer callbacks run on a thread-pool thread, so the refresh is marshalled synchronously
        // to the UI dispatcher before it touches the grid.
        if (!Application.Current.Dispatcher.CheckAccess())
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                UpdateRulesView();
            }));
            return;
        }

        UpdateRulesView();
    }

    public void UpdateRulesView()
    {
        SetActiveRuleState();
        ApplyGrouping();
    }

    private void SetActiveRuleState()
    {
        // Requires a tracked order; currentRow is set only by a selection message.
        QualifyingRuleIDs = currentRow.ActiveRules.Select(x => x.ExpectationID).ToArray();
        ActiveRuleIDs = currentRow.ActiveRules.Where(x => !x.IsValid).Select(x => x.ExpectationID).ToArray();
    }

    private void ApplyGrouping()
    {
        // With no qualifying rules the grid is left ungrouped.
        AssociatedObject.GroupDescriptors.Clear();
        if (QualifyingRuleIDs.Length > 0)
        {
            var descriptors = this.AssociatedObject.GroupDescriptors;
            var descriptor = new GroupDescriptor<ObservableRule, string, int>()
            {
                GroupingExpression = i => DetermineGroup(i),
                GroupSortingExpression = grouping => GroupSort(grouping.Key),
                DisplayContent = APPLICABLE,
                SortDirection = System.ComponentModel.ListSortDirection.Ascending
            };
            descriptors.Add(descriptor);
            // All groups start collapsed, and the first group is expanded only when there is more
            // than one group.
            AssociatedObject.CollapseAllGroups();
            if (AssociatedObject.Items.Groups?.Count > 1)
            {
                AssociatedObject.ExpandGroup(AssociatedObject.Items.Groups[0] as IGroup);
            }
        }
    }

    private string DetermineGroup(ObservableRule rule)
    {
        // The order of checks matters: an invalid qualifying rule is ACTIVE even when disabled,
        // and a disabled rule is DISABLED even when it qualifies.
        if (ActiveRuleIDs.Contains(rule.RulesRuleID))
        {
            return ACTIVE;
        }
        else if (!rule.IsEnabled)
        {
            return DISABLED;
        }
        else if (QualifyingRuleIDs.Contains(rule.RulesRuleID))
        {
            return APPLICABLE;
        }
        else return "Not Applies To Selected Order";
    }

    private static int GroupSort(string key)
    {
        // DISABLED and the not-applicable group both sort as 3, after ACTIVE and APPLICABLE.
        return key switch
        {
            //ACTIVE means it is qualify but there is bad data
            ACTIVE => 1,
            //Display order conditions under eligible by default
            APPLICABLE => 2,
            //These DO NOT qualify, thus they get pushed down as an order condition
            _ => 3
        };
    }
}
