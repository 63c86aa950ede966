/*
 * Attaches two extra values to Telerik grid columns, an IEntryKey and a background colour string,
 * and exposes them as extension getters and setters. Both properties are registered with
 * GridViewColumn as owner and with no default, so a column that was never set reads back null. The
 * cell overloads read the same values through the cell's Column, so a value set once on a column
 * is seen from every cell in that column.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace Posh.App;

public static class Dependencies
{
    public static readonly DependencyProperty EntryKeyProperty =
         DependencyProperty.RegisterAttached("EntryKey", typeof(IEntryKey), typeof(GridViewColumn));

    public static readonly DependencyProperty BackgroundColorProperty =
         DependencyProperty.RegisterAttached("BackgroundColor", typeof(string), typeof(GridViewColumn));

    public static IEntryKey GetEntryKeyDependency(this GridViewColumn column)
    {
        return (IEntryKey)column.GetValue(Dependencies.EntryKeyProperty);
    }

    public static IEntryKey GetEntryKeyDependency(this Telerik.Windows.Controls.GridView.GridViewCellBase cell)
    {
        return (IEntryKey)cell.Column.GetValue(Dependencies.EntryKeyProperty);
    }

    public static void SetEntryKeyDependency(this GridViewColumn column, IEntryKey value)
    {
        column.SetValue(Dependencies.EntryKeyProperty, value);
    }

    public static string GetBackgroundColorDependency(this GridViewColumn column)
    {
        return (string)column.GetValue(Dependencies.BackgroundColorProperty);
    }

    public static string GetBackgroundColorDependency(this Telerik.Windows.Controls.GridView.GridViewCellBase cell)
    {
        return (string)cell.Column.GetValue(Dependencies.BackgroundColorProperty);
    }

    public static void SetBackgroundColorDependency(this GridViewColumn column, string value)
    {
        column.SetValue(Dependencies.BackgroundColorProperty, value);
    }
}
