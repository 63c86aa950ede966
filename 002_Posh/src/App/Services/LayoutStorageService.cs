using System.IO;
using Posh.Core;
using Prism.Regions;
using Telerik.Windows.Controls;

namespace Posh.App.Services;

/// <summary>
/// Saves and loads the layouts of the shell's docking. Each layout is a folder of LayoutDirectory
/// named after it, holding the docking's layout file; AppSettings.AppDockLayout names the one in
/// use.
/// </summary>
public class LayoutStorageService
{
    private const string LayoutFileName = "layout.xml";
    private readonly ILogger log = Logging.ForContext(nameof(LayoutStorageService));
    private readonly IRegionManager _regionManager;

    /// <summary>
    /// Makes the layout folder, which the layouts dialog lists.
    /// </summary>
    public LayoutStorageService(IRegionManager regionManager)
    {
        _regionManager = regionManager;
        Directory.CreateDirectory(LayoutDirectory);
    }

    /// <summary>
    /// The shell's docking, set by the shell when it is built.
    /// </summary>
    public RadDocking Docking { get; set; }

    public string LayoutDirectory => Path.Combine(AppSettings.ApplicationDataDirectory, "layout");

    public string[] LayoutNames => Directory.GetDirectories(LayoutDirectory).Select(Path.GetFileName).ToArray();

    /// <summary>
    /// Saves the layout under the name, which becomes the one in use; null saves the one in use.
    /// </summary>
    public void SaveLayoutAs(string name)
    {
        name ??= AppSettings.Default.AppDockLayout;
        var folder = Path.Combine(LayoutDirectory, name);
        Directory.CreateDirectory(folder);
        using (var stream = File.Create(Path.Combine(folder, LayoutFileName)))
            Docking.SaveLayout(stream);

        AppSettings.Default.AppDockLayout = name;
        AppSettings.Default.Save();
        log.Information("Saved layout {Layout}", name);
    }

    /// <summary>
    /// Loads a saved layout, opening each of its views that is not open yet; a name with no saved
    /// layout changes nothing.
    /// </summary>
    public void LoadLayout(string name)
    {
        var file = Path.Combine(LayoutDirectory, name, LayoutFileName);
        if (!File.Exists(file))
            return;

        Docking.CustomElementLoading += OpenMissingView;
        try
        {
            using var stream = File.OpenRead(file);
            Docking.LoadLayout(stream);
        }
        finally
        {
            Docking.CustomElementLoading -= OpenMissingView;
        }

        AppSettings.Default.AppDockLayout = name;
        log.Information("Loaded layout {Layout}", name);
    }

    /// <summary>
    /// Runs after the region's behaviour has looked for an open view with the pane's tag; when
    /// there is none, the tag, a navigation name, opens it.
    /// </summary>
    private void OpenMissingView(object sender, LayoutSerializationCustomLoadingEventArgs e)
    {
        if (e.AffectedElement is null && !string.IsNullOrEmpty(e.AffectedElementSerializationTag))
            _regionManager.RequestNavigate("ContentRegion", NavigationNames.FixFastTurnSerializationTag(e.AffectedElementSerializationTag));
    }
}
