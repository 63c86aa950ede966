/*
 * Extension helpers for order rows. They mark a batch's save outcome in each row's Progress text,
 * test whether an order can still be created for a vehicle, and append an awaited task's results
 * to a list.
 */
using Posh.Data;
using Posh.Shared;
using Precision.Common;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;


namespace Posh.Orders
{
    public static class Extensions
    {
        /// <summary>
        /// With no exception every row becomes UNVERIF; otherwise rows named in an API problem's
        /// details become ERR, and all rows become ERR when none are matched.
        /// </summary>
        public static void UpdateSaveStatus(this PofOrderRow[] orders, Exception ex = null)
        {
            if (ex == null)
            {
                orders.ForEach(x => x.Progress = "UNVERIF");
                return;
            }

            // Stays true unless at least one detail key equals an order number, so a failure that
            // names no known order still marks the whole batch.
            var useMarkAll = true;
            if (ex is APIProblemException apiEx)
            {
                //update with individual order fail reasons
                try
                {
                    foreach (var err in apiEx.Details.Content)
                    {
                        var order = orders.FirstOrDefault(x => x.OrderNumber == err.Key);
                        if (order != null)
                        {
                            useMarkAll = false;
                            order.Progress = "ERR";                           
                        } 
                    }
                }
                catch (Exception notParsable)
                {
                    // A failure while reading the details is only logged; if it happened before
                    // any match, the fallback below still marks every row ERR.
                    Log.Warning("Couldn't update orders with save status.\r\n{reason}", notParsable.Message);
                }
            }

            if(useMarkAll)
                orders.ForEach(x => x.Progress = "ERR");
        }


        /// <summary>
        /// A new or stashed order of the vehicle, which the order API has not created yet.
        /// </summary>
        public static bool CanCreateInWbdo(this PofOrderRow order, IDealerVehicle vehicle) =>
            order.Progress is "NEW" or "STORED" && order.DealerID == vehicle.DealerID && order.VehicleName == vehicle.VehicleName;

        /// <summary>
        /// Awaits the task, then appends its items in order; if the task faults, the exception
        /// propagates before the list is touched.
        /// </summary>
        public static async Task AddRangeAsync<T, TCollection>(this Task<TCollection> task, List<T> addTo) where TCollection : IEnumerable<T>
        {
            var values = await task;
            addTo.AddRange(values);
        }
    }
}
