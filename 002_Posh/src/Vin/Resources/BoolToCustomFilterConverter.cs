/*
 * Converts between the three-state CustomFilters setting and a nullable bool: Available is true,
 * Sold is false and Off is null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Posh.Vin.Resources
{
    [ValueConversion(typeof(bool?), typeof(CustomFilters))]
    public class BoolToCustomFilterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a CustomFilters value, null included, throws rather than
            // falling back to Off.
            if (value is not CustomFilters filter)
            {
                throw new ArgumentException("Invalid value", nameof(value));
            }

            return filter switch
            {
                CustomFilters.Available => true,
                CustomFilters.Sold => false,
                CustomFilters.Off => null,
                _ => throw new ArgumentOutOfRangeException(nameof(filter), filter, null)
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null is checked first because a null value would fail the bool pattern below and
            // throw.
            if (value is null)
            {
                return CustomFilters.Off;
            }

            if (value is bool boolValue)
            {
                return boolValue ? CustomFilters.Available : CustomFilters.Sold;
            }

            throw new ArgumentException("Value should be bool?", nameof(value));
        }
    }
}
