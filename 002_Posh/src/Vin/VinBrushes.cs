/*
 * Supplies shared static WPF brushes for the Vin views, mostly built from Telerik VisualStudio2019
 * palette colors, and turns a text value into a brush picked from a white-to-red gradient.
 */
using System.Windows.Media;
using Telerik.Windows.Controls.VisualStudio2019Palette;
using Posh.App;
using Precision.Common;

namespace Posh.Vin
{

    public class VinBrushes
    {

        /// <summary>
        /// Each palette-based brush passes the same 201 to BrushCreater.CreateBrush.
        /// </summary>
        public static readonly SolidColorBrush ALT_LINE = BrushCreater.CreateBrush(Palette.AccentColor, 201);
        public static readonly SolidColorBrush UNSCHEDULED_ORDER_LINE = BrushCreater.CreateBrush("#5bc489", 201);
        public static readonly SolidColorBrush GREY = BrushCreater.CreateBrush(Palette.SemiBasicColor, 201);
        public static readonly SolidColorBrush YELLOW = BrushCreater.CreateBrush(Palette.MouseOverColor, 201);
        public static readonly SolidColorBrush BLUE = BrushCreater.CreateBrush(Palette.AccentMainColor, 201);
        public static readonly SolidColorBrush RETAIL_HIGHLIGHT = BrushCreater.CreateBrush(Palette.BasicColor, 201);
        /// <summary>
        /// Reuses the framework's shared Brushes.Red instance instead of creating a new brush.
        /// </summary>
        public static readonly SolidColorBrush RED = Brushes.Red;
        public static readonly SolidColorBrush DEFAULT = BrushCreater.CreateBrush(Palette.MainColor, 201);

        // gradient from white to red as DOL grows
        public static IndexedBrushes DOLBrushes = new IndexedBrushes(0).AppendGradients("#ffffff", "#f5696b", 255);

        public static Brush GetDolBrush(string value)
        {
            // Null or empty text yields no brush, so callers must handle a null result.
            if (value.IsNullOrEmpty())
            {
                return null;
            }
            // For example, "12" selects the gradient brush at index 12, while "abc" falls through
            // to null.
            if (int.TryParse(value, out int result))
            {
                return DOLBrushes.SelectBrush(result);
            }

            return null;
        }
    }
}
