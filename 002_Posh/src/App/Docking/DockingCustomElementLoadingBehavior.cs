/*
 * Prism region behavior that, attached to a RadDocking host, hooks its CustomElementLoading event
 * so elements restored from a saved layout are matched to panes already in the region's Views.
 * Prism must set HostControl before OnAttach runs; a host that is not a RadDocking leaves the
 * field null and nothing is hooked. Each loading element's tag is normalized and compared with
 * each pane's serialization tag, and the first match is handed to the loader. A bool attached
 * property on the host, true by default, can switch the matching off.
 */
using Posh.Core;
using Prism.Regions;
using Prism.Regions.Behaviors;
using Serilog;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;

namespace Posh.App.Docking
{
    /// <summary>
    /// This behavior monitors the layout since layout.xml may may not have the same order as the normal sequence of Views added to the region.
    /// The order that how pages were added to regions is the natural order they're layed out in the docking control.
    /// </summary>
    public class DockingCustomElementLoadingBehavior : RegionBehavior, IHostAwareRegionBehavior
    {
        public static bool GetHandleLoadingEventsDependency(DependencyObject obj)
        {
            return (bool)obj.GetValue(HandleLoadingEventsProperty);
        }

        public static void SetHandleLoadingEventsDependency(DependencyObject obj, bool value)
        {
            obj.SetValue(HandleLoadingEventsProperty, value);
        }
        /// <summary>
        /// Registered with RadDocking as owner and a default of true, so hosts that never set it
        /// still get matching.
        /// </summary>
        public static readonly DependencyProperty HandleLoadingEventsProperty =
            DependencyProperty.RegisterAttached("HandleLoadingEvents", typeof(bool), typeof(RadDocking), new PropertyMetadata(true));

        public static readonly string BehaviorKey = "DockingCustomElementLoadingBehavior";

        private RadDocking hostControl;

        public DependencyObject HostControl
        {
            get => hostControl;
            // Any non-RadDocking value is stored as null, which makes OnAttach skip the
            // subscription.
            set => hostControl = value as RadDocking;
        }

        protected override void OnAttach()
        {
            if (hostControl is null)
                return;

            hostControl.CustomElementLoading += HostControl_CustomElementLoading;
        }

        private void HostControl_CustomElementLoading(object sender, LayoutSerializationCustomLoadingEventArgs e)
        {
            // When switched off, the event args are left untouched and the loader handles the
            // element itself.
            if (!GetHandleLoadingEventsDependency(hostControl))
                return;

            Log.Debug("Loading View: {v}", e.AffectedElementSerializationTag);

            // Every view in the region must be a RadPane, because the foreach casts each one.
            foreach (RadPane view in Region.Views)
            {
                string viewTag = view.GetValue(RadDocking.SerializationTagProperty)?.ToString();

                if (viewTag != null && e.AffectedElementSerializationTag != null)
                {
                    var serializationTag = NavigationNames.FixFastTurnSerializationTag(e.AffectedElementSerializationTag);

                    // Tags containing "DataFormat" collapse to a FastTurnView period tag; for
                    // example, one containing "Previous" becomes "FastTurnView?Period=Previous".
                    // "Current" is tested first, so a tag with both words maps to Current, and a
                    // tag with none keeps its value.
                    if (serializationTag.Contains("DataFormat"))
                    {
                        if (serializationTag.Contains("Current"))
                        {
                            serializationTag = "FastTurnView?Period=Current";
                        }
                        else if (serializationTag.Contains("Previous"))
                        {
                            serializationTag = "FastTurnView?Period=Previous";
                        }
                        else if (serializationTag.Contains("Combined"))
                        {
                            serializationTag = "FastTurnView?Period=Combined";
                        }
                    }

                    if (viewTag.ToString() == serializationTag)
                    {
                        Log.Debug("View Found: {v}", e.AffectedElementSerializationTag);

                        // The pane is detached from its present parent before being given to the
                        // loader, and the loop stops at the first match.
                        view.RemoveFromParent();
                        e.SetAffectedElement(view);
                        e.Cancel = false;

                        return;
                    }
                }
            }
        }
    }
}
