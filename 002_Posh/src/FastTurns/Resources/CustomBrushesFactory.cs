/*
 * Builds the application-wide Palette in one asynchronous step. It loads custom colours from the
 * local database, regenerates the gradient brushes and makes a diagonal strike brush. All of these
 * brushes are then merged into one array. The result replaces the static Palette.Brushes, so code
 * reading that field sees the old palette until CreatePalette completes.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Media;

using Posh.App;
using Posh.Data;

using Precision.Common;

using Serilog;

using Telerik.Windows.Controls.VisualStudio2019Palette;

namespace Posh.FastTurns.Resources;

/// <summary>
///     Loads the custom colors from the database and sets the Current Palette.
/// </summary>
public class CustomBrushesFactory {
    private readonly IDbContextFactory _dbContextFactory;
    private bool loadedFromDb;

    public CustomBrushesFactory(IDbContextFactory factory) {
        _dbContextFactory = factory;
    }

    public async Task CreatePalette() {
        Dictionary<string, SolidColorBrush> customOrderGuideColors = await GetCustomOrderGuideColors();

        // BuildGradients clears and refills every gradient list, and hands back the distinct
        // brushes through the out parameter.
        GradientCollection gradients = new GradientCollection().BuildGradients(out Brush[] gradientBrushes);

        // The strike brush uses the static PROPOSED colour, which exists before any Palette
        // instance is created.
        Brush strikeBrush = CreateStrikeBrush(Palette.PROPOSED);
        // Union removes repeated references, so the merged array lists each brush object once.
        var allBrushes = gradientBrushes.Union(MiscFastTurnBrushes)
                                        .Union(customOrderGuideColors.Values)
                                        .Union(new Brush[] { strikeBrush })
                                        .ToArray();

        Palette.Brushes = new Palette(customOrderGuideColors, gradients, allBrushes) { StrikeBrush = strikeBrush };
    }

    /// <summary>
    /// Maps each stored colour string to its brush. Strings that fail to parse are dropped, because
    /// CreateBrush returns null for them. ToDictionary throws if the database returns the same
    /// string twice.
    /// </summary>
    private async Task<Dictionary<string, SolidColorBrush>> GetCustomOrderGuideColors() {
        LocalDb db = _dbContextFactory.GetLocalContext();

        try {
            var orderGuideBrushes = (await db.GetCustomColorsAsync())
                                   .Select(color => (color, brush: BrushCreater.CreateBrush(color)))
                                   .Where(x => x.brush != null)
                                   .ToDictionary(x => x.color, x => x.brush!);

            // Dictionary.Add throws if the database already holds COMBINED_PVS, COMBINED_CUR or
            // MUTED as a colour key.
            orderGuideBrushes.Add("COMBINED_PVS", Telerik.Windows.Controls.VisualStudio2019Palette.Palette.AccentForegroundColor.CreateBrush());
            orderGuideBrushes.Add("COMBINED_CUR", System.Windows.Media.Colors.Green.CreateBrush());
            orderGuideBrushes.Add("MUTED", System.Windows.Media.Colors.Gray.CreateBrush());
            return orderGuideBrushes;
        } finally {
            // The context is disposed whether or not loading or building the dictionary throws.
            db?.Dispose();
        }
    }

    /// <summary>
    /// Draws a diagonal from bottom-left to top-right. The background fills 0–0.45 and 0.55–1, with
    /// a black band between. Because the stops share offsets, the band has hard edges instead of a
    /// fade.
    /// </summary>
    private static Brush CreateStrikeBrush(SolidColorBrush backgroundColor) {
        var strikeBrush = new LinearGradientBrush();

        strikeBrush.StartPoint = new Point(0, 1);
        strikeBrush.EndPoint = new Point(1, 0);
        strikeBrush.GradientStops.Add(new GradientStop(backgroundColor.Color, 0));
        strikeBrush.GradientStops.Add(new GradientStop(backgroundColor.Color, 0.45));
        strikeBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.Black, 0.45));
        strikeBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.Black, 0.55));
        strikeBrush.GradientStops.Add(new GradientStop(backgroundColor.Color, 0.55));
        strikeBrush.GradientStops.Add(new GradientStop(backgroundColor.Color, 1));

        return strikeBrush;
    }

    /// <summary>
    /// Expression-bodied, so each access builds a new array holding the same shared system brushes.
    /// </summary>
    private static Brush[] MiscFastTurnBrushes
        => new Brush[] {
            System.Windows.Media.Brushes.Gray,
            System.Windows.Media.Brushes.Red,
            System.Windows.Media.Brushes.Transparent,
            System.Windows.Media.Brushes.Bisque
        };

    /// <summary>
    /// GetFields() with no flags returns public instance and static fields, including non-readonly
    /// ones.
    /// </summary>
    public static Brush[] GetBrushesFromReadonlyFields(object instance)
        => instance.GetType()
                   .GetFields()
                   .Where(field => typeof(Brush).IsAssignableFrom(field.FieldType))
                   .Select(field => field.GetValue(instance))
                   .Cast<Brush>()
                   .ToArray();
}
