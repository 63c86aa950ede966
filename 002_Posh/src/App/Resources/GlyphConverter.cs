using System;
using System.Globalization;
using System.Net;
using System.Windows.Data;

namespace Posh.App.Resources;

/// <summary>
/// Shows a notification icon, written as a character reference ("&#xe401;"), as its glyph.
/// </summary>
[ValueConversion(typeof(string), typeof(string))]
public class GlyphConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
		WebUtility.HtmlDecode(value as string);

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
		throw new NotSupportedException();
}
