/*
 * Prism region adapter that lets any ItemsControl host a region, showing the region's views as its
 * items.
 */
using Prism.Regions;
using System.Windows.Controls;

namespace Posh.App.Docking
{
    public class ToolBarRegionAdapter : RegionAdapterBase<ItemsControl>
    {
        public ToolBarRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, ItemsControl regionTarget)
        {
            regionTarget.ItemsSource = region.Views;
        }

        /// <summary>
        /// A plain Region allows all registered views to be present at once.
        /// </summary>
        protected override IRegion CreateRegion()
        {
            return new Region();
        }
    }
}
