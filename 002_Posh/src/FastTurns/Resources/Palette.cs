/*
 * Holds the brush set used by the grids. It includes fixed named brushes, custom order-guide
 * colours looked up by key, gradient brushes looked up by property and value, and a merged list of
 * all brushes. A placeholder instance with no custom colours or gradients is stored in the static
 * Brushes field until CustomBrushesFactory replaces it.
 */
using System.Windows.Media;

using Posh.App;

using Telerik.Windows.Controls.VisualStudio2019Palette;

namespace Posh.FastTurns.Resources;

public class Palette {
    /// <summary>
    ///     Used to store Custom Order Guide from AppData
    /// </summary>
    private readonly Dictionary<string, SolidColorBrush> _customOrderGuide;

    private readonly GradientCollection? _gradientCollection;

    /// <summary>
    /// Initial instance with an empty guide and no gradient collection, so indexed lookups return
    /// null until a real palette is assigned.
    /// </summary>
    public static Palette Brushes = new Palette(null, null, Array.Empty<Brush>());

    /** other colors *** *** **/
    public readonly SolidColorBrush BORDER = BrushCreater.CreateBrush(Telerik.Windows.Controls.VisualStudio2019Palette.Palette.IconColor, BrushCreater.NO_ALPHA);

    public readonly SolidColorBrush COLUMN = BrushCreater.CreateBrush(Telerik.Windows.Controls.VisualStudio2019Palette.Palette.IconColor, BrushCreater.NO_ALPHA);

    /** FastTurn grid background colors ###################### **/
    public readonly SolidColorBrush VAR2TARGET_HEADER = BrushCreater.CreateBrush(System.Windows.Media.Colors.Pink, BrushCreater.NO_ALPHA);

    public readonly SolidColorBrush TARGET_MIX_HEADER = BrushCreater.CreateBrush("#C6E0B4");
    public readonly SolidColorBrush MARKET_HEAT_HEADER = BrushCreater.CreateBrush(Telerik.Windows.Controls.VisualStudio2019Palette.Palette.AccentMainColor, BrushCreater.NO_ALPHA);
    public readonly SolidColorBrush DEMAND_SCORE_HEADER = BrushCreater.CreateBrush("#FFD243", BrushCreater.NO_ALPHA);
    public readonly SolidColorBrush SUPPLY_ADJUSTMENT_HEADER = BrushCreater.CreateBrush("#B4C6E7", BrushCreater.NO_ALPHA);
    public readonly SolidColorBrush AVG_TURN_HEADER = BrushCreater.CreateBrush("#F8CBAD", BrushCreater.NO_ALPHA);

    public readonly SolidColorBrush ALTLINE = BrushCreater.CreateBrush(Telerik.Windows.Controls.VisualStudio2019Palette.Palette.SemiBasicColor);
    public readonly SolidColorBrush DEFAULT = BrushCreater.CreateBrush(Telerik.Windows.Controls.VisualStudio2019Palette.Palette.MainColor);

    /** Market Heat Grid ******** **/
    public readonly SolidColorBrush MIX = BrushCreater.CreateBrush("#C0C0C0");

    public readonly SolidColorBrush REGION_SALES
        = BrushCreater.CreateBrush(Telerik.Windows.Controls.VisualStudio2019Palette.Palette.ComplementaryColor);

    public readonly SolidColorBrush ADJUSTMENT = BrushCreater.CreateBrush("#DFDFDF");

    public readonly SolidColorBrush RED = BrushCreater.CreateBrush(System.Windows.Media.Colors.Red, BrushCreater.NO_ALPHA);
    /// <summary>
    /// Static, unlike most brushes here, so CustomBrushesFactory can build the strike brush before
    /// constructing a Palette.
    /// </summary>
    public static readonly SolidColorBrush PROPOSED = BrushCreater.CreateBrush(Telerik.Windows.Controls.VisualStudio2019Palette.Palette.MouseOverColor);
    public static readonly SolidColorBrush TEST = BrushCreater.CreateBrush(System.Windows.Media.Colors.DarkOliveGreen, BrushCreater.NO_ALPHA);

    public Palette(
        Dictionary<string, SolidColorBrush>? customOrderGuide,
        GradientCollection? gradientCollection,
        Brush[] brushes) {
        // The passed dictionary is used directly, not copied, so the two keys below are added to
        // the caller's dictionary too.
        _customOrderGuide = customOrderGuide ?? new Dictionary<string, SolidColorBrush>();
        // Add throws if the supplied dictionary already contains ALTLINE or ALT_LINE.
        _customOrderGuide.Add("ALTLINE", ALTLINE);
        _customOrderGuide.Add("ALT_LINE", ALTLINE);
        _gradientCollection = gradientCollection;
        // Field initializers have run by now, so reflection picks up every named brush field. The
        // public static PROPOSED and TEST are included too.
        ALL_BRUSHES = brushes.Union(BrushCreater.GetAllBrushes(this)).Distinct().ToArray();
    }

    public Brush[] ALL_BRUSHES { get; init; }

    public Brush? this[string color] => FromCustomOrderGuide(color);
    public Brush? StrikeBrush { get; init; }

    /// <summary>
    /// Returns null when no gradient collection was given; for an unknown property name,
    /// GradientCollection throws.
    /// </summary>
    public Brush? GetIndexedBrush(string propertyName, int index) => _gradientCollection?.GetBrush(propertyName, index);

    /// <summary>
    /// Assumes a gradient collection was supplied; the initial static instance has none.
    /// </summary>
    public bool ContainsIndexedBrushFor(string propertyName) => _gradientCollection!.ContainsPropery(propertyName);

    /// <summary>
    /// Keys are matched with the dictionary's default, case-sensitive string comparer.
    /// </summary>
    public Brush? FromCustomOrderGuide(string color) => _customOrderGuide.TryGetValue(color, out SolidColorBrush? brush)
                                                            ? brush
                                                            : null;
}
