using Posh.Core;
using Prism.Regions;
using Prism.Regions.Behaviors;
using Serilog;
using System;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;

namespace Posh.App.Docking
{
    /// <summary>
    /// This behavior monitors the layout since layout.xml may may not have the same order as the normal sequence of Views added to the region.
    /// The order that how pages were added to regions is the natural order they're layed out in the docking control.
    /// </summary>
    public class DockingLayoutHistoryBehavior : RegionBehavior, IHostAwareRegionBehavior
    {
        public static readonly string BehaviorKey = "DockingLayoutHistoryBehavior";

        private RadDocking hostControl;

        public DependencyObject HostControl
        {
            get => hostControl;
            set => hostControl = value as RadDocking;
        }

        protected override void OnAttach()
        {
            if (hostControl == null)
                return;

            hostControl.CustomElementLoading += HostControl_CustomElementLoading;
            hostControl.PaneGroupCreated += HostControl_ElementCreated;
            hostControl.SplitContainerCreated += HostControl_ElementCreated;
            // On PreviewClose, each pane's position is recorded so a later reopen can return the
            // pane to its old group.
            hostControl.PreviewClose += HostControl_PreviewClose;
        }

        private void HostControl_PreviewClose(object sender, StateChangeEventArgs e)
        {
            // A newer path replaces any earlier entry for the same tag. Settings are saved once,
            // after all closing panes are recorded.
            foreach (var pane in e.Panes)
            {
                var path = pane.GetSerializationTagPath();
                var paneTag = RadDocking.GetSerializationTag(pane);

                if (AppSettings.Default.ViewPanes.ContainsKey(paneTag))
                    AppSettings.Default.ViewPanes.Remove(paneTag);

                AppSettings.Default.ViewPanes.Add(paneTag, path);
            }

            AppSettings.Default.Save();
        }

        /// <summary>
        /// Pane groups and split containers created at runtime get a tag, without walking up to
        /// their parents.
        /// </summary>
        private void HostControl_ElementCreated(object sender, ElementCreatedEventArgs e)
        {
            e.CreatedElement.EnsureDockingElementHasSerializationTag(false);
        }

        /// <summary>
        /// Elements restored from a layout also tag all of their ancestors.
        /// </summary>
        private void HostControl_CustomElementLoading(object sender, LayoutSerializationCustomLoadingEventArgs e)
        {
            e.AffectedElement.EnsureDockingElementHasSerializationTag(true);
        }

        /// <summary>
        /// Returns false when no group is found or when anything throws. In both cases the pane is
        /// not added.
        /// </summary>
        public static bool AddPaneToGroupFromUserLayout(RadPane pane, RadDocking radDocking)
        {
            try
            {
                var paneGroup = TryFindGroupContainerUsingSerializationTag(pane, radDocking);
                if (paneGroup != null)
                {
                    paneGroup.Items.Add(pane);

                    return true;
                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        public static RadPaneGroup TryFindGroupContainerUsingSerializationTag(RadPane pane, RadDocking radDocking)
        {
            var paneTag = RadDocking.GetSerializationTag(pane);
            // A pane without a tag never has a remembered position.
            if (paneTag == null)
                return null;

            // Lets try user settings first
            if (AppSettings.Default.ViewPanes.TryGetValue(paneTag, out string path))
            {
                // The path is top to bottom but each is pre-pended onto the full path string so we need the last element to be paneGroup
                // However, the View pane tag is not used as we are only bothered with the docking structure not tabbed views
                string[] tags = path.Split('|', StringSplitOptions.RemoveEmptyEntries);
                // Only groups that are direct children of SplitItems containers are searched. The
                // result is the first such group whose tag appears anywhere in the path, in
                // SplitItems order rather than path order. For example, path "D|S|G" gives the
                // tags D, S and G.
                return radDocking.SplitItems
                    .OfType<RadSplitContainer>()
                    .SelectMany(x => x.Items.OfType<RadPaneGroup>())
                    .Where(x => tags.Contains(RadDocking.GetSerializationTag(x)))
                    .FirstOrDefault();
            }

            return null;
        }
    }
}
