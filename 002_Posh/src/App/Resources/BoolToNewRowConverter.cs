/*
 * Converts a bool binding into a grid new-row position. Only an actual true shows the insert row
 * at the top; false, null or any non-bool value hides it, and converting back is unsupported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;

namespace Posh.App.Resources;

[ValueConversion(typeof(bool), typeof(GridViewNewRowPosition))]
public class BoolToNewRowConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value is bool isNewRowVisible && isNewRowVisible)
		{
			return GridViewNewRowPosition.Top;
		}
		return GridViewNewRowPosition.None;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotSupportedException();
	}
}
