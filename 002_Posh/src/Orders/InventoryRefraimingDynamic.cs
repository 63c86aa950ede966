/*
 * Turns row-per-column inventory records into one dynamic object for each distinct Body, Pep,
 * ShortCode and Series combination, so that each column name can be read as a member. Convert
 * builds the objects and fills their private column map. TryGetMember and GetDynamicMemberNames
 * then serve the key properties and the mapped columns through dynamic binding.
 */
using Posh.Data;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Security.Cryptography;

namespace Posh.Orders
{
    public class InventoryRefraimingDynamic : DynamicObject
    {
        /// <summary>
        /// Maps column name to value for one group; only Convert fills it, and blank values are
        /// stored as null.
        /// </summary>
        Dictionary<string, string> _Values = new();

        public string ShortCode { get; private set; }
        public string Series { get; private set; }
        public string Body { get; private set; }
        public string Pep { get; private set; }
        public string Powertrain { get; private set; }

        public string[] Options { get; private set; }

        /// <summary>
        /// Always returns true, so binding never fails. Names other than the four key properties
        /// are looked up in the column map, and an unknown name yields null instead of an
        /// exception.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            switch (binder.Name)
            {
                case nameof(ShortCode):
                    result = ShortCode;
                    break;
                case nameof(Series):
                    result = Series;
                    break;
                case nameof(Body):
                    result = Body;
                    break;
                case nameof(Pep):
                    result = Pep;
                    break;

                default:
                    if(_Values.TryGetValue(binder.Name, out var value))
                    {
                        result = value;
                    }
                    else
                    {
                        result = null;
                        
                    }
                    break;
            }
            return true;
        }

        public override IEnumerable<string> GetDynamicMemberNames() => new[] { nameof(ShortCode),
                                                                               nameof(Series),
                                                                               nameof(Body),
                                                                               nameof(Pep),
                                                                               nameof(Powertrain)}
                                                                      .Union( _Values.Keys )
                                                                      .Distinct();

        public static IEnumerable<InventoryRefraimingDynamic> Convert(IEnumerable<InventoryRefraiming> items)
        {
            // The anonymous-type key compares by value, so records with equal Body, Pep, ShortCode
            // and Series land in one group. Grouping runs lazily, when the result is first
            // enumerated.
            var grouped = items.GroupBy(x => new { x.Body, x.Pep, x.ShortCode, x.Series } );
            foreach (var group in grouped)
            {
                // Options keeps every non-null value, whitespace included, ordered by
                // ColumnPriority; for example "x" (priority 2) and " " (priority 1) give [" ",
                // "x"].
                var refr = new InventoryRefraimingDynamic
                {
                    ShortCode = group.Key.ShortCode,
                    Series = group.Key.Series,
                    Pep = group.Key.Pep,
                    Body = group.Key.Body,
                    Powertrain = null,
                    Options = group.Where(x=>x.Value != null).OrderBy(x=>x.ColumnPriority).Select(x=>x.Value).ToArray()
                };
                foreach (var refraiming in group.Where(x => x.ColumnName != null) )
                {
                    var value = string.IsNullOrWhiteSpace( refraiming.Value) ? null : refraiming.Value; 
                    // Dictionary.Add throws ArgumentException when two records in one group share
                    // a ColumnName, so column names must be unique within a group.
                    refr._Values.Add(refraiming.ColumnName, value);
                }
                yield return refr;
            }
        }
    }
}
