/*
 * Reads a vehicle name and a dealer id out of an EF Core query's expression tree. For raw SQL
 * roots, it finds the placeholder after each field name in the SQL text and reads that entry from
 * the parameter array. For a query whose outermost call is Where, it walks the predicate's binary
 * tree, pairing members declared on the entity with captured values evaluated through compiled
 * lambdas. Any other shape returns null for both.
 */
using Microsoft.EntityFrameworkCore.Query.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;

// ReSharper disable once CheckNamespace
namespace Posh.Data
{
    public static class QueryExtracterExtensions
    {
        /// <summary>
        /// Attempts to extract Vehicle and DealerID from a DbSet query.
        /// The Vehicle name is used to partiton and secure db rows. It is not a fool proof way to retrieve these parameters and is very dependent on how
        /// the query was written.
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="q"></param>
        /// <returns></returns>
        public static (string Vehicle, int? DealerId) ExtractInfoFromQuery<TEntity>(this IQueryable<TEntity> q)
            where TEntity : class
        {
            string? vehicleName = null;
            // Zero means "not found" and becomes null on return, so a filter on DealerID equal to
            // 0 also reports no dealer id.
            int dealerId = 0;

            string[] propertyNameVehicleNames = new string[] { "Vehicle", "Name", "VehicleName" };

            if (q.Expression is FromSqlQueryRootExpression)
            {
                return q.Expression.ExtractInfoFromRawQuery();
            }
            else if (q.Expression as MethodCallExpression is { Method.Name: "Where" } whereClause)
            {
                //ex. any .Where query where on the original entity class being queried
                var whereExpress = (UnaryExpression)whereClause.Arguments[1];
                // Queryable.Where stores its predicate as a quoted lambda in its second argument.
                // Only the outermost call is inspected, so a query ending in OrderBy extracts
                // nothing.
                var predicate = (Expression<Func<TEntity, bool>>)whereExpress.Operand;
                var propNames = (predicate.Body as BinaryExpression).GetPropertyData<TEntity>().Where(x => !x.IsEmpty).ToArray();
                foreach (var expressionData in propNames)
                {
                    // Names match case-insensitively, and a later match overwrites an earlier one.
                    // Example: x => x.DealerID == id && x.Name == name, with 42 and "Truck"
                    // captured, yields ("Truck", 42).
                    if (expressionData.PropertyName.Equals(nameof(SimpleDealer.DealerID),
                        StringComparison.OrdinalIgnoreCase))
                        int.TryParse(expressionData.Value, out dealerId);
                    else if (propertyNameVehicleNames.Contains(expressionData.PropertyName,
                        StringComparer.OrdinalIgnoreCase))
                        vehicleName = expressionData.Value;
                }
            }

            return (vehicleName!, dealerId == 0 ? null : dealerId);
        }
        private struct ExpressionData
        {
            public string PropertyName;
            public string Value;

            public bool IsEmpty
            {
                get { return PropertyName == null && Value == null; }
            }
        }

        private static IEnumerable<ExpressionData> GetPropertyData<TEntity>(this BinaryExpression expr)
            where TEntity : class
        {
            string propertyValue = string.Empty;
            string propertyName = string.Empty;
            // A side that is itself binary is recursed into first, so an && chain yields one pair
            // per comparison. The chain node then adds its own pair of empty strings, which
            // matches no name.
            foreach (var part in new[] { expr.Left, expr.Right })
            {
                if (part as BinaryExpression is { } nested)
                {
                    foreach (var expressionData in nested.GetPropertyData<TEntity>().ToArray())
                        yield return expressionData;
                    continue;
                }

                // Only member accesses are paired; literal constants, conversions and method calls
                // are skipped, leaving that half of the pair empty.
                if (part is not MemberExpression { } constant) continue;


                if (TryGetPropertyName<TEntity>(constant, out var name))
                    propertyName = name;
                else if (TryGetPropertyValue<TEntity>(constant, out var value))
                    propertyValue = value;
            }

            yield return new ExpressionData { PropertyName = propertyName, Value = propertyValue };
        }

        private static bool TryGetPropertyName<TEntity>(MemberExpression expr, out string propertyName)
            where TEntity : class
        {
            // Only members declared directly on TEntity count, so a property inherited from a base
            // class fails this test.
            if (expr != null && expr.Member.DeclaringType == typeof(TEntity))
            {
                propertyName = expr.Member.Name;
                return true;
            }

            propertyName = null;
            return false;
        }

        private static bool TryGetPropertyValue<TEntity>(MemberExpression expr, out string value) where TEntity : class
        {
            // Handles a property read off another member, such as a captured object's field. The
            // inner member is evaluated by compiling it, and the property is then read from the
            // result by reflection.
            if (expr.Expression as MemberExpression is { } memberExpression && expr.Member.DeclaringType != typeof(TEntity))
            {
                // Extract the enclosing object here:
                var captureExpression = Expression.Lambda(memberExpression);
                var captureExpressionFunc = captureExpression.Compile();
                var result = captureExpressionFunc.DynamicInvoke();

                var property = result.GetType().GetProperty(expr.Member.Name);
                value = property.GetValue(result)?.ToString();
                return true;
            }
            // A plain captured variable is evaluated whole, so a local holding 42 becomes "42".
            if (expr != null && expr.Member.DeclaringType != typeof(TEntity))
            {

                var captureExpression = Expression.Lambda(expr);
                var captureExpressionFunc = captureExpression.Compile();
                value = captureExpressionFunc.DynamicInvoke().ToString();
                return true;
            }

            value = null;
            return false;
        }

        private static (string Vehicle, int? DealerId) ExtractInfoFromRawQuery(this Expression expression)
        {
            string vehicle = string.Empty;
            int? DealerId = null;
            var froSqlRootExp = (FromSqlQueryRootExpression)expression;
            // Get the query parameters from the expression object
            var qq = (froSqlRootExp.Argument as ConstantExpression).Value as object[];
            int d = GetSQLParamIndex(froSqlRootExp.Sql, "Dealer");
            int v = GetSQLParamIndex(froSqlRootExp.Sql, "Vehicle");
            //Extract Vehicle
            if (v > -1)
                vehicle = qq?[v].ToString() ?? string.Empty;
            // Unlike the Where path, a null parameter here gives dealer id 0, and a missing
            // vehicle gives an empty string.
            if (d > -1)
                DealerId = (int?)(qq?[d] ?? 0);

            return (vehicle, DealerId);
        }
        internal static int GetSQLParamIndex(string sql, string fieldName)
        {
            // Lazily skips to the first letter or brace followed by a digit after the field name
            // and captures that single digit. For example, "WHERE DealerID = {0} AND Vehicle =
            // {1}" gives 0 for Dealer and 1 for Vehicle, and a placeholder such as @p1 matches the
            // same way.
            var m = Regex.Match(sql, fieldName + @".*?[ \t=]*@?[{a-zA-Z](?<i>\d)}?");
            if (m.Success && int.TryParse(m.Groups["i"].Value, out var index))
                return index;
            return -1;
        }
    }
}
