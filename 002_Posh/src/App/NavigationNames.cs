/*
 * Defines the navigation target strings for the app's views, some carrying a query argument that
 * picks a fast-turn period or an orders sub-view. It also rewrites serialized tags that mention
 * DataFormat onto the matching fast-turn period target.
 */
using System;
using System.Linq;
using Precision.Common;

namespace Posh.App
{
    public static class NavigationNames
    {
        public const string FAST_TURN_VIEW = "FastTurnView";
        /// <summary>
        /// The period variants reuse the FastTurnView name and add a Period query argument.
        /// </summary>
        public const string FAST_TURN_VIEW_CURRENT = "FastTurnView?Period=Current";
        public const string FAST_TURN_VIEW_COMBINED = "FastTurnView?Period=Combined";
        public const string FAST_TURN_VIEW_PREVIOUS = "FastTurnView?Period=Previous";
        public const string FAST_TURN_TOTALS_VIEW = "FastTurnTotalsView";
        public const string FAST_TURN_CALCULATIONS_VIEW = "FastTurnCalculationsView";
        public const string ORDERS_VIEW = "OrdersView";
        public const string ORDERS_POF_VIEW = "Orders_PofListView";
        public const string ORDERS_WHOLESALE_VIEW = "Orders_Wholesale";
        public const string ORDERS_EV_POF_VIEW = "Orders_Ev_Pof";
        public const string ORDERS_TEMPLATE_VIEW = "OrderTemplatesView";
        public const string EV_STOCK_VIEW = "EvStockView";
        public const string ORDERS_ALL_VIEW = "AllOrdersView";
        public const string ORDERS_OMITTED_VIEW = "OmittedListView";
        public const string ORDERS_RULES_VIEW = "RulesListView";
        public const string ORDERS_ORDER_GUIDE_VIEW = "OrderGuideView";
        public const string ORDERS_IR_VIEW = "InventoryReframingView";
        public const string ORDERS_ORDER_NUMBER_VIEW = "OrderNumberView";
        public const string TOOLS_LOG_VIEW = "LogView";
        public const string TOOLS_PDF_VIEW = "OrderGuidePdfView";

        /// <summary>
        /// These forms route through OrdersView, and the view argument repeats the matching
        /// sub-view constant's value.
        /// </summary>
        public const string ORDERS_WHOLESALE_VIEW_URL = "OrdersView?view=Orders_Wholesale";
        public const string ORDERS_EV_POF_VIEW_URL = "OrdersView?view=Orders_Ev_Pof";
        public const string ORDERS_POF_VIEW_URL = "OrdersView?view=Orders_PofListView";

        public static string FixFastTurnSerializationTag(string tag)
        {
            if (tag.IsNullOrEmpty())
                return tag;

            if (tag.Contains("DataFormat"))
            {
                // Checks run in the order Current, Previous, Combined, so a tag holding both
                // "Current" and "Previous" maps to FAST_TURN_VIEW_CURRENT.
                if (tag.Contains("Current"))
                {
                    return FAST_TURN_VIEW_CURRENT;
                }
                if (tag.Contains("Previous"))
                {
                    return FAST_TURN_VIEW_PREVIOUS;
                }
                if (tag.Contains("Combined"))
                {
                    return FAST_TURN_VIEW_COMBINED;
                }
            }
            // Tags without "DataFormat", or with it but no recognised period word, come back
            // unchanged.
            return tag;
        }

    }
}
