/*
 * Lets a Telerik grid take column filter commands from messages: while attached, the behavior is
 * registered with the weak-reference messenger, and each received filter-code message is turned
 * into clear, remove or apply calls on the grid's Body and Pep columns. The ShortCode column is
 * reported as ignored for double-click filtering.
 */
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using CommunityToolkit.Mvvm.Messaging;
using Posh.App.Core;
using System;
using System.Linq;

namespace Posh.App.Behaviors
{
    public class IrHandleGlobalFilterBehavior : FilterOnDoubleClickBehavior, IRecipient<IFilterCodeMessage>
    {
        protected override void OnAttached()
        {
            WeakReferenceMessenger.Default.RegisterAll(this);
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            // Unregistering here stops deliveries to a behavior whose grid is gone.
            WeakReferenceMessenger.Default.UnregisterAll(this);
            base.OnDetaching();
        }

        protected override bool ShouldIgnoreColumns(string columnName)
        {
            // Only the exact name ShortCode returns true.
            return columnName == "ShortCode";
        }

        public void Receive(IFilterCodeMessage message)
        {
            foreach (var filter in message.GetFilters())
            {
                // This return ends the whole Receive call, so filters after a non-Body/Pep
                // category in the same message are never processed.
                if (new string[] { "Body", "Pep" }.Contains(filter.CategoryName) == false)
                {
                    return;
                }

                var column = AssociatedObject.Columns[filter.CategoryName];

                if (column == null)
                {
                    return;
                }

                foreach (var code in filter.Codes)
                {
                    // This sits inside the code loop, so a ClearAll filter with no codes clears
                    // nothing, and one with three codes clears all columns three times.
                    if (filter.FilterAction == FilterMessageActions.ClearAll)
                    {
                        ClearFiltersOnAllColumns();
                    }

                    if (filter.FilterAction == FilterMessageActions.RemoveFilter)
                    {
                        ClearValueFromFilter(column, code);
                    }
                    else if (filter.FilterAction == FilterMessageActions.Apply)
                    {
                        ApplyFilter(column, code, excludeFilter: false);
                    }
                }
            }
        }
    }
}
