/*
 * Backs the main menu's commands: layout handling, dialogs, theme switching, opening the app data
 * folder and asking for update checks. Layout names and the layout directory come from
 * LayoutStorageService, and dialogs open through InsultGenerator.DialogService.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Posh.App.Core;
using Posh.App.Services;
using Posh.Core;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.Diagnostics;
using Telerik.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;

namespace Posh.App.ViewModels
{
    public partial class MainMenuViewModel : ObservableObject
    {
        private readonly Serilog.ILogger log = Logging.ForContext("MainMenuViewModel");
        private readonly LayoutStorageService _layoutService;
        private IRegionManager regionManager;

        public string[] LayoutNames { get => _layoutService.LayoutNames; }
        public string Version => "v" + AppSettings.GetAppVersion().FileVersion;

        public MainMenuViewModel(IRegionManager manager, LayoutStorageService layoutService)
        {
            regionManager = manager;
            _layoutService = layoutService;
        }

        private void ShowDialog(string view)
        {
            InsultGenerator.DialogService.ShowDialog(view);
        }

        [RelayCommand]
        private void HandleLayout(string action)
        {
            // The action string picks the branch: SaveAs, Save and Manage are keywords, and any
            // other text is taken as the name of a layout to load.
            if (action is "SaveAs")
            {
                RadWindow.Prompt("Layout name:", (o, e) =>
                {
                    // Only a confirmed prompt saves, under the entered name; a cancelled prompt
                    // does nothing.
                    if (e.DialogResult is true)
                    {
                        _layoutService.SaveLayoutAs(e.PromptResult);
                    }
                });
            }
            else if (action is "Save")
            {
                // A plain save passes null as the name.
                _layoutService.SaveLayoutAs(null);
            }
            else if (action is "Manage")
            {
                var parameters = new DialogParameters();
                parameters.Add("LayoutDirectory", _layoutService.LayoutDirectory);
                // The callback is empty, so the dialog's result is not used.
                InsultGenerator.DialogService.ShowDialog("ManageLayoutsDialog", parameters, (r) =>
                {
                });
            }
            else
            {
                _layoutService.LoadLayout(action);
            }
        }

        [RelayCommand]
        private void ShowClearCache()
        {
            ShowDialog("ClearCache");
        }

        [RelayCommand]
        private void ShowProperties()
        {
            ShowDialog("AppSettingsDialog");
        }

        [RelayCommand]
        private static void ToggleTheme()
        {
            var dark = "Dark";
            var blue = "Blue";
            // Only Dark switches to Blue; any other stored theme, including an unset one, becomes
            // Dark.
            if (AppSettings.Default.Theme == dark)
            {
                AppSettings.Default.Theme = blue;
            }
            else
            {
                AppSettings.Default.Theme = dark;
            }

            // Applies the stored theme once it has been changed.
            AppSettings.Default.LoadTheme();
        }

        [RelayCommand]
        private void OpenAppFolder()
        {
            // Starts explorer.exe from the WINDIR folder with the app data directory as its
            // argument.
            Process.Start(System.Environment.GetEnvironmentVariable("WINDIR") + @"\explorer.exe", AppSettings.ApplicationDataDirectory);
        }

        [RelayCommand]
        private void CheckForAppUpdates()
        {
            // Sends a parameterless CheckForUpdates message to recipients on the strong messenger.
            StrongReferenceMessenger.Default.Send<CheckForUpdates>();
        }
    }
}
