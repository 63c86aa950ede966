/*
 * Prism region adapter that lets a RadDocking host a region by binding its PanesSource to the
 * region's Views.
 */
using Prism.Regions;
using Telerik.Windows.Controls;

namespace Posh.App.Docking
{
    public class DockingRegionAdapter : RegionAdapterBase<RadDocking>
    {
        public DockingRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, RadDocking regionTarget)
        {
            regionTarget.PanesSource = region.Views;
        }

        /// <summary>
        /// A plain Region keeps no single-active restriction, so many panes can be shown together.
        /// </summary>
        protected override IRegion CreateRegion()
        {
            return new Region();
        }
    }
}
