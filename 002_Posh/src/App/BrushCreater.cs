/*
 * Provides helpers that build WPF solid brushes from colours or colour strings, forcing a chosen
 * alpha, and that collect every Brush held in an object's public fields through reflection. The
 * string overload parses and then calls the colour overload, so both apply the same alpha rule.
 */
using System.Reflection;
using System.Windows.Media;

using Serilog;

namespace Posh.App;

public static class BrushCreater {
    /// <summary>
    /// Default alpha for created brushes, so brushes come out partly transparent unless a caller
    /// passes NO_ALPHA (255, fully opaque).
    /// </summary>
    private const byte ALPHA_CHANNEL = 201;
    public const byte NO_ALPHA = 255;

    public static SolidColorBrush CreateBrush(this System.Windows.Media.Color color, byte alpha = ALPHA_CHANNEL) {
        // Color is a struct, so setting A here changes only the local copy that the new brush is
        // built from.
        if (color.A != alpha) {
            // Alpha channel from telerik colors is wrong
            color.A = alpha;
        }

        return new SolidColorBrush(color);
    }

    /// <summary>
    /// Returns null instead of throwing when the string cannot be parsed, for example "#GG0000".
    /// The failure is logged with the input, so callers must filter out null results.
    /// </summary>
    public static SolidColorBrush? CreateBrush(string hexColor, byte alpha = ALPHA_CHANNEL) {
        try {
            var colorObj = ColorConverter.ConvertFromString(hexColor);
            var color = (System.Windows.Media.Color)colorObj;
            return CreateBrush(color, alpha);
        } catch (Exception e) {
            Log.Error("CreateBrush({hex}) Failed. {message}", hexColor, e.Message);
            return default;
        }
    }

    /// <summary>
    /// Reads public instance and static fields whose declared type is Brush or a subclass. For
    /// static fields the instance argument is ignored. Properties are not included.
    /// </summary>
    public static Brush[] GetAllBrushes(object instance) {
        return instance.GetType()
                       .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static)
                       .Where(field => typeof(Brush).IsAssignableFrom(field.FieldType))
                       .Select(field => field.GetValue(instance))
                       .Cast<Brush>()
                       .ToArray();
    }
}
