/*
 * Holds an ordered list of brushes and maps an integer value onto it. The value is shifted by the
 * configured minimum and clamped to the list's bounds.
 */
using System.Windows.Media;

namespace Posh.App;

public class IndexedBrushes {
    public readonly List<Brush> Brushes = new List<Brush>();
    private readonly int _offset;
    /// <summary>
    /// Cached last valid index, set on the first GetIndexFromValue call while it is still 0.
    /// </summary>
    private int lastIndex;

    private const byte alpha = 201;

    /// <summary>
    /// Stores the negated minimum, so min -40 gives offset 40 and value -40 maps to index 0.
    /// </summary>
    public IndexedBrushes(int min) {
        _offset = min * -1;
    }

    public Brush? SelectBrush(int? value) {
        if (!value.HasValue) {
            return null;
        }

        return Brushes[GetIndexFromValue(value.Value)];
    }

    public IndexedBrushes AppendGradients(string start, string end, int count) {
        Color startColor = (Color)ColorConverter.ConvertFromString(start);
        Color endColor = (Color)ColorConverter.ConvertFromString(end);

        // Steps by 1/count from 0 toward 1. For example, count 40 gives step 0.025, and i=0 yields
        // the start colour exactly.
        for (double i = 0; i <= 1; i += 1.0 / count) {
            Brush brush = Interpolate(startColor, endColor, i);
            Brushes.Add(brush);
        }

        return this;

        Brush Interpolate(Color c1, Color c2, double step) {
            // Linear blend per channel. From #f5696b to #ffffff at step 0.5, red is
            // (255-245)*0.5+245 = 250.
            var r = (byte)((c2.R - c1.R) * step + c1.R);
            var g = (byte)((c2.G - c1.G) * step + c1.G);
            var b = (byte)((c2.B - c1.B) * step + c1.B);

            return BrushCreater.CreateBrush(Color.FromRgb(r, g, b), BrushCreater.NO_ALPHA);
        }
    }

    public void AddBrushes(IEnumerable<Brush> brushes) {
        Brushes.AddRange(brushes);
    }

    /// <summary>
    /// The result is clamped to [0, lastIndex]. With offset 40 and about 82 brushes, value 0 maps
    /// to index 40, and value 500 maps to the last brush.
    /// </summary>
    public int GetIndexFromValue(int value) {
        if (lastIndex == 0) {
            lastIndex = Brushes.Count - 1;
        }

        int index = value + _offset;

        if (index < 0) {
            return 0;
        }

        if (index > lastIndex) {
            return lastIndex;
        }

        return index;
    }
}
