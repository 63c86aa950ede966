/*
 * Supplies a grid column whose distinct-value filter matches rows by substring instead of by
 * equality. The column creates the custom descriptor. Refresh compiles a getter for the bound
 * Member property, and the filter expression handed to the grid calls PassesFilter on the
 * descriptor for each row.
 */
using System.Linq.Expressions;
using System.Reflection;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Posh.Vin;

public class PowertrainColumn : GridViewDataColumn
{
    public PowertrainColumn()
    {
        ShowFieldFilters = false;
    }

    public override IColumnFilterDescriptor CreateColumnFilterDescriptor()
    {
        return new PowertrainColumnFilterDescriptor(this);
    }
}

public class PowertrainColumnFilterDescriptor : MemberColumnFilterDescriptor
{
    private static readonly MethodInfo passesFilterMethodInfo =
        typeof(PowertrainColumnFilterDescriptor).GetMethod(nameof(PassesFilter));

    private Delegate getPropertyValueDelegate;
    private readonly GridViewColumn column;

    public PowertrainColumnFilterDescriptor(GridViewColumn column) : base(column)
    {
        this.column = column;
    }

    public override Expression CreateFilterExpression(Expression instance)
    {
        var expression = (ParameterExpression)instance;

        // The expression calls PassesFilter on this same descriptor, so filtering reads the
        // current distinct values each time it is evaluated.
        return Expression.Call(Expression.Constant(this, typeof(PowertrainColumnFilterDescriptor)), passesFilterMethodInfo, expression);
    }

    public bool PassesFilter(object item)
    {
        var values = ((IColumnFilterDescriptor)this).DistinctFilter.DistinctValues.ToList();

        if (values.Count == 0)
        {
            return true;
        }

        // The getter exists only after Refresh has found the Member property; without it the value
        // is null and any non-empty selection rejects the row. The property must be a string, or
        // the cast throws.
        var powertrain = (string)getPropertyValueDelegate?.DynamicInvoke(item);

        foreach (string value in values)
        {
            // Only the text before the first '|' is used: a selected "AB|cd" keeps any row whose
            // powertrain contains "AB".
            var model = value.Split('|').First();

            if (powertrain?.Contains(model) == true)
                return true;
        }

        return false;
    }

    public override void Refresh()
    {
        base.Refresh();

        if (column.ItemType == null || string.IsNullOrEmpty(Member))
        {
            return;
        }

        var type = column.ItemType;
        var propertyInfo = type.GetProperty(Member);
        if (propertyInfo == null)
        {
            return;
        }

        var parameter = Expression.Parameter(type, "item");
        var propertyAccess = Expression.MakeMemberAccess(parameter, propertyInfo);
        var lambda = Expression.Lambda(propertyAccess, parameter);
        this.getPropertyValueDelegate = lambda.Compile();
    }
}
