using Posh.Core;
using Telerik.Windows.Controls.VisualStudio2019Palette;

namespace Posh.App;

public static class ThemeExtensions
{
    /// <summary>
    /// Loads the colours of the settings' theme, "Blue" or "Dark", into the controls' palette.
    /// </summary>
    public static void LoadTheme(this AppSettings settings) =>
        Palette.LoadPreset(Enum.Parse<ColorVariation>(settings.Theme));
}
