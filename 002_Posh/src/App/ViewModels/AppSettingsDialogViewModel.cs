/*
 * Backs an application settings dialog. AppSettingsProperties reads and writes each setting
 * straight through to the shared AppSettings.Default object, so edits take effect in memory as the
 * user makes them. The dialog view model exposes one AppSettingsProperties instance for binding
 * and asks to close through RequestClose. When the dialog closes, OnDialogClosed saves
 * AppSettings.Default to storage.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Posh.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Prism.Services.Dialogs;
using Telerik.Windows.Controls.VisualStudio2019Palette;

namespace Posh.App.ViewModels;

public partial class AppSettingsDialogViewModel : ObservableObject, IDialogAware
{
    public event Action<IDialogResult> RequestClose;
    public string Title => "Application Settings";

    /// <summary>
    /// Closing with OK only raises RequestClose; saving happens afterwards in OnDialogClosed.
    /// </summary>
    [RelayCommand]
    public void SaveAndCloseDialog()
    {
        RequestClose?.Invoke(new DialogResult(ButtonResult.OK));
    }

    public bool CanCloseDialog()
    {
        return true;
    }

    /// <summary>
    /// Saves on every close, not only after SaveAndCloseDialog, because the property setters have
    /// already written into AppSettings.Default.
    /// </summary>
    public void OnDialogClosed()
    {
        AppSettings.Default.Save();
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
    }
    /// <summary>
    /// Each dialog view model gets its own wrapper, but every wrapper edits the same
    /// AppSettings.Default object.
    /// </summary>
    public AppSettingsProperties Properties { get; init; } = new();
}

/// <summary>
/// Each property's getter reads the setting and its setter passes old value, new value, settings
/// object and a write-back lambda to SetProperty. SetProperty writes and raises PropertyChanged
/// only when the two values differ.
/// </summary>
public class AppSettingsProperties : ObservableObject
{
    private const string ORDER_GROUP = "Orders";
    private const string FAST_TURN_GROUP = "FastTurns";
    private const string GENERAL_GROUP = "General";

    private readonly AppSettings appSettings = AppSettings.Default;

    [Display(Order = -3, GroupName = GENERAL_GROUP)]
    public ColorVariation Theme
    {
        // Enum.Parse throws if the stored text is not a ColorVariation name.
        get => Enum.Parse<ColorVariation>(appSettings.Theme);
        set
        {
            SetProperty(appSettings.Theme, value.ToString(), appSettings,
                (u, n) => u.Theme = n.ToString());
            // The theme is reloaded on every set, even when SetProperty found no change.
            AppSettings.Default.LoadTheme();
        }
    }

    [Display(Order = 2, Name = "Auto Save Layout", GroupName = GENERAL_GROUP)]
    [Description("Save window layout when you close Posh.\n If false, you save using:  Window -> Save Window Layout.")]
    public bool AutoSaveLayout
    {
        get => appSettings.AutoSaveLayout;
        set => SetProperty(appSettings.AutoSaveLayout, value, appSettings, (u, n) => u.AutoSaveLayout = n);
    }

    [Display(Order = -2, GroupName = ORDER_GROUP)]
    [Description("The name used when submitting Analyst Orders")]
    public string User
    {
        get => appSettings.UsersName;
        set => SetProperty(appSettings.UsersName, value, appSettings, (u, n) => u.UsersName = n);
    }

    [Display(Name = "Place New Orders On Top", Order = -1, GroupName = ORDER_GROUP)]
    [Description("New orders are displayed above old orders")]
    public bool NewOrdersOnTop
    {
        get => appSettings.NewOrdersOnTop;
        set => SetProperty(appSettings.NewOrdersOnTop, value, appSettings,
            (u, n) => u.NewOrdersOnTop = n);
    }

    [Display(Order = 0, GroupName = ORDER_GROUP)]
    [Description("The total number of days to include when loading orders.")]
    public int DaysBack
    {
        get => appSettings.Orders_DaysBack;
        set => SetProperty(appSettings.Orders_DaysBack, value, appSettings,
            (u, n) => u.Orders_DaysBack = n);
    }

    [Display(Order = 1, GroupName = ORDER_GROUP, Name = "Refresh Interval")]
    [Description("Total seconds to wait when refreshing orders.\nBetween 3 and 100 seconds")]
    [Range(3, 100)]
    public int OrderRefreshInterval
    {
        get => (int)AppSettings.Default.OrderRefreshInterval.TotalSeconds;
        set
        {
            // Must run before SetProperty: an out-of-range value such as 2 fails Range(3, 100) and
            // throws here, so the stored interval is left unchanged.
            ValidateProperty(nameof(OrderRefreshInterval), value);
            // The setting is kept as a TimeSpan, while the dialog shows whole seconds; the getter
            // truncates, so 90.7 seconds reads as 90.
            SetProperty(appSettings.OrderRefreshInterval, TimeSpan.FromSeconds(value), appSettings,
                (u, n) => u.OrderRefreshInterval = n); 
        }
    }

    [Display(Order = 3, GroupName = ORDER_GROUP)]
    [Description("The WebApi Endpoint to use. \r\nNormally you would use Production")]
    public ApiLocations PrecisionUrl
    {
        // The setting is stored as a URL string and shown as an ApiLocations value, converted in
        // both directions by the two helpers below.
        get => GetApiLocations(appSettings.PrecisionUrl);
        set => SetProperty(appSettings.PrecisionUrl, GetUrl(value), appSettings, (u, n) => u.PrecisionUrl = n);
    }

    /// <summary>
    /// Production and any other unlisted value map to the production URL.
    /// </summary>
    private static string GetUrl(ApiLocations location)
        => location switch
        {
            ApiLocations.Test => "https://api.example/wbdo-test/",
            ApiLocations.Development => "https://localhost:5001/",
            _ => "https://api.example/wbdo-v2/"
        };

    /// <summary>
    /// Any string other than the test or development URL reads as Production, so an unrecognised
    /// stored URL shows as Production.
    /// </summary>
    private static ApiLocations GetApiLocations(string location)
        => location switch
        {
            "https://api.example/wbdo-test/" => ApiLocations.Test,
            "https://localhost:5001/" => ApiLocations.Development,
            _ => ApiLocations.Production
        };

    /// <summary>
    /// Runs the data annotation attributes of the named property on this instance against the
    /// proposed value. Only the first error message is thrown as a ValidationException.
    /// </summary>
    public void ValidateProperty(string propName,
        object value)
    {
        var results = new List<ValidationResult>();
        var context = new ValidationContext(this, serviceProvider: null, items: null)
            { MemberName = propName };

        Validator.TryValidateProperty(value, context, results);

        if (results.Count > 0)
        {
            throw new ValidationException(results[0].ErrorMessage);
        }
    }

    [Display(Order = 7, GroupName = FAST_TURN_GROUP)]
    [Description("Show or hide 0's in the FastTurn views.")]
    public bool ShowZeros
    {
        get => appSettings.ShowZeros;
        set => SetProperty(appSettings.ShowZeros, value,
            appSettings,
            (u, n) => u.ShowZeros = n);
    }


    public enum ApiLocations
    {
        Production,
        Test,
        Development
    }

    public enum AppThemes
    {
        Blue,
        Dark
    }
}
