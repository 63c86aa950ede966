/*
 * Tracks docking panes in most-recently-used order and uses that order for pane switching. The
 * static class adds an attached DisplayMode string that marks a pane as Hidden from navigation or
 * as a Documents entry. The behavior, attached to a Prism region hosted by a RadDocking, moves
 * panes to the front of its list when they are added or activated and drops them when removed.
 * That list then fills the DockingNavigator when it opens or, with no navigator, drives Ctrl+Tab
 * switching.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using Precision.Common;
using Telerik.Windows.Controls;
using Prism.Regions;
using Prism.Regions.Behaviors;
using Serilog;

namespace Posh.App;

public static class DockingNavigatorSync
{
    public const string HIDDEN = "Hidden";
    public const string DOCUMENTS = "Documents";
    public const string PANES = "Panes";

    /// <summary>
    /// Attached Dependency Property for <see cref="DisplayMode"/> that controls if the RadPane should be shown or hidden in navigator.
    /// </summary>
    public static readonly DependencyProperty DisplayModeProperty =
        DependencyProperty.RegisterAttached("DisplayMode", typeof(string), typeof(RadPane));

    public static string GeDisplayMode(DependencyObject obj)
    {
        return (string)obj.GetValue(DisplayModeProperty);
    }

    public static void SetDisplayMode(DependencyObject obj, string value)
    {
        obj.SetValue(DisplayModeProperty, value);
    }

    public static bool IsViewHidden(this RadPane obj)
    {
        return GeDisplayMode(obj) == HIDDEN;
    }

    /// <summary>
    /// A pane counts as a document when marked Documents, or when it has no DisplayMode and is a
    /// RadDocumentPane; a plain RadPane with no mode does not count.
    /// </summary>
    public static bool IsDocumentView(this RadPane obj)
    {
        string displayMode = GeDisplayMode(obj);
        if (displayMode == DOCUMENTS)
            return true;

        if (displayMode.IsNullOrEmpty() && obj is RadDocumentPane)
            return true;

        return false;
    }
}

/// <summary>
/// Ensures synchronization between RadPane instances and NavigatorContols
/// </summary>
public class DockingNavigatorSyncBehavior : RegionBehavior, IHostAwareRegionBehavior
{
    public static readonly string BehaviorKey = "DockingNavigatorSyncBehavior";
    private RadDocking? hostControl;
    /// <summary>
    /// Most recently used first: index 0 is the current pane and index 1 the one before it. Each
    /// pane appears at most once because every Insert is preceded by a Remove.
    /// </summary>
    private readonly List<RadPane> lastActivatedPanes = new();
    private readonly ILogger log = Logging.ForContext(nameof(DockingNavigatorSyncBehavior));

    /// <summary>
    /// Any value that is not a RadDocking is stored as null, and OnAttach then subscribes to
    /// nothing.
    /// </summary>
    public DependencyObject HostControl
    {
        get { return (DependencyObject)this.hostControl; }
        set { this.hostControl = value as RadDocking; }
    }

    protected override void OnAttach()
    {
        if (this.hostControl == null)
        {
            return;
        }

        //Synch with Navigator
        this.Region.Views.CollectionChanged += this.OnViewsCollectionChanged;
        hostControl.ActivePaneChanged += OnDockingActivePaneChanged;

        // With a navigator, the ordering is applied when it opens; without one, a class-level
        // KeyDown handler on every Window provides Ctrl+Tab switching instead.
        if (hostControl.Navigator != null)
        {
            hostControl.Navigator.Opening += Navigator_Opening;
        }
        else
        {
            //Enable Shortcut keys
            EventManager.RegisterClassHandler(typeof(Window), Window.KeyDownEvent, new System.Windows.Input.KeyEventHandler(OnKeyDown));
        }
    }

    private void Navigator_Opening(object? sender, NavigatorOpeningEventArgs e)
    {
        // Fewer than two recent panes leaves nothing to switch to, so the navigator is not shown.
        if (lastActivatedPanes.Count < 2)
        {
            e.Cancel = true;
            return;
        }

        var navigatorViewModel = (sender as DockingNavigator)?.DataContext as NavigatorViewModel;
        if (navigatorViewModel == null)
            return;

        var documentsModels = navigatorViewModel.ActiveDocumentsModels as System.Collections.ObjectModel.ObservableCollection<NavigatorItemViewModel>;
        if (documentsModels == null)
            return;

        var panesModels = navigatorViewModel.ActivePanesModels as System.Collections.ObjectModel.ObservableCollection<NavigatorItemViewModel>;
        if (panesModels == null)
            return;

        // Both lists are rebuilt in recent-use order by matching each pane's Header against the
        // navigator's item models; a pane with no match is skipped, and with duplicate headers the
        // first model wins.
        var items = navigatorViewModel.ItemModels;
        documentsModels.Clear();
        panesModels.Clear();

        foreach (var pane in lastActivatedPanes)
        {
            if (pane.IsDocumentView())
            {
                var vm = items.FirstOrDefault(x => x.Header == pane.Header);
                if (vm != null)
                    documentsModels.Add(vm);
            }
            else
            {
                var vm = items.FirstOrDefault(x => x.Header == pane.Header);
                if (vm != null)
                    panesModels.Add(vm);
            }
        }

        // Select second item
        var skipFirst = lastActivatedPanes.Skip(1);
        // Preselects the entry for the previously active pane; the count check above guarantees
        // this element exists.
        var next = skipFirst.First().Header;
        navigatorViewModel.SelectedModel = items.FirstOrDefault(x => x.Header == next);

    }

    private void OnViewsCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
        {
            // A newly added pane with a Header goes to the front as if just used; activating a
            // Hidden pane later still adds it through OnDockingActivePaneChanged.
            foreach (RadPane newItem in e.NewItems)
            {
                // Skip panes hidden from the navigator
                if (newItem.IsViewHidden())
                    continue;

                if (newItem.Header != null)
                {
                    lastActivatedPanes.Remove(newItem);
                    lastActivatedPanes.Insert(0, newItem);
                }
            }
        }
        else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
        {
            // Removed views leave the list, so a closed pane is not offered for switching until it
            // returns.
            foreach (RadPane oldItem in e.OldItems)
            {
                lastActivatedPanes.Remove(oldItem);
            }
        }
    }

    private void OnDockingActivePaneChanged(object? sender, ActivePangeChangedEventArgs e)
    {
        // Activation moves the pane to the front: with [A, B, C], activating C gives [C, A, B].
        if (e.NewPane != null)
        {
            lastActivatedPanes.Remove(e.NewPane);
            lastActivatedPanes.Insert(0, e.NewPane);
        }
    }
    
    private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        // Ctrl+Tab goes to the previous pane and Ctrl+Shift+Tab to the oldest one; the event is
        // marked handled only when a switch happened, and any other key is explicitly left
        // unhandled.
        if (hostControl.Navigator == null && e.Key == System.Windows.Input.Key.Tab && KeyboardModifiers.IsControlDown)
        {
            e.Handled = KeyboardModifiers.IsShiftDown ? NavigateBackward() : NavigateForward();
        }
        else
        {
            e.Handled = false;
        }
    }

    private void OnMouseButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        if (e.ChangedButton == System.Windows.Input.MouseButton.XButton1)
        {
            e.Handled = NavigateBackward();
        }
        else if (e.ChangedButton == System.Windows.Input.MouseButton.XButton2)
        {
            e.Handled = NavigateForward();
        }
        else
        {
            e.Handled = false;
        }
    }

    /// <summary>
    /// Activates the least recently used pane at the end of the list, e.g. C in [A, B, C]; returns
    /// false when the list is empty or that pane is already active.
    /// </summary>
    public bool NavigateBackward()
    {
        if (lastActivatedPanes.Any())
        {
            RadPane nextPane = lastActivatedPanes.Last();
            if (!Region.ActiveViews.Contains(nextPane))
            {
                Region.Activate(nextPane);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Activates the pane used before the current one, e.g. B in [A, B, C]; needs at least two
    /// entries and a target that is not already active.
    /// </summary>
    public bool NavigateForward()
    {
        if (lastActivatedPanes.Count > 1)
        {
            RadPane nextPane = lastActivatedPanes.Skip(1).First();
            if (!Region.ActiveViews.Contains(nextPane))
            {
                Region.Activate(nextPane);
                return true;
            }
        }

        return false;
    }
}
