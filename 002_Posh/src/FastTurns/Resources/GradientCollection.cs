/*
 * Keeps a named set of IndexedBrushes, one per grid property, each with its own minimum value. It
 * builds their colour ramps and returns the brush for a property and value. BuildGradients must
 * run before GetBrush, since the constructor leaves every list empty.
 */
using System.Windows.Media;

using Posh.App;

using Precision.Common;

namespace Posh.FastTurns.Resources;

public class GradientCollection {
    private readonly Dictionary<string, IndexedBrushes> _gradientBrushes = new Dictionary<string, IndexedBrushes>();

    public GradientCollection() {
        // Variance starts at -40. Its two 40-step ramps run red to white to blue, so -40 maps to
        // red and 0 maps to about white.
        _gradientBrushes.Add("Variance", new IndexedBrushes(-40));
        _gradientBrushes.Add("TargetMix", new IndexedBrushes(0));
        _gradientBrushes.Add("OverstockPercentage", new IndexedBrushes(-50));
        _gradientBrushes.Add("DemandScore", new IndexedBrushes(0));
        _gradientBrushes.Add("AverageTurnPercent", new IndexedBrushes(-50));
    }

    public GradientCollection BuildGradients(out Brush[] allBrushes) {
        // Clearing first lets BuildGradients be called again without adding duplicates.
        _gradientBrushes.Values.ForEach(x => x.Brushes.Clear());

        _gradientBrushes["Variance"].AppendGradients("#f5696b", "#ffffff", 40)
                                    .AppendGradients("#ffffff", "#00b0f0", 40);

        // Minimum 0 with a single ramp: 0 is white, and 100 and above clamp to the green end.
        _gradientBrushes["TargetMix"].AppendGradients("#ffffff", "#A9D08E", 100);
        _gradientBrushes["DemandScore"].AppendGradients("#ffffff", "#FFD966", 100);

        _gradientBrushes["OverstockPercentage"].AppendGradients("#f5696b", "#ffffff", 50).AppendGradients("#ffffff", "#00b0f0", 50);
        _gradientBrushes["AverageTurnPercent"].AppendGradients("#f5696b", "#ffffff", 50).AppendGradients("#ffffff", "#00b0f0", 50);

        allBrushes = _gradientBrushes.Values.SelectMany(x => x.Brushes).Distinct().ToArray();

        return this;
    }

    /// <summary>
    /// Throws ApplicationException for a name not set up in the constructor, so callers can check
    /// with ContainsPropery first.
    /// </summary>
    public Brush? GetBrush(string propertyName, int value) {
        if (_gradientBrushes.TryGetValue(propertyName, out IndexedBrushes? brushes)) {
            return brushes.SelectBrush(value);
        }

        throw new ApplicationException("Unknown GradientName " + propertyName);
    }

    public bool ContainsPropery(string propertyName) {
        return _gradientBrushes.ContainsKey(propertyName);
    }
}
