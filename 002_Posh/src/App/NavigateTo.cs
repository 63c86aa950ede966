using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Prism.Ioc;
using Prism.Regions;
using Serilog;
using Serilog.Context;
using Telerik.Windows.Controls;

namespace Posh.App;

/// <summary>
/// Represents an attached property that specifies the URI/name to navigate to.
/// <example>
///  <![CDATA[
/// In order to use the XAML attached behavior is necessary to add a namespace reference to the behavior class, for example:
/// xmlns:local="clr-namespace:Posh.App"
/// 
/// Then on any button just set the property local:NavigateTo.Uri to the name of the view/URI to navigate to:
///
/// <Button local:NavigateTo.Uri="ViewA" Height="100" Width="100" Content="Navigate to ViewA" />
/// ]]>    
/// </example>
/// </summary>
public static class NavigateTo
{
    // Using a DependencyProperty as the backing store for NavigateToUriName.
    // This enables animation, styling, binding, etc...
    public static readonly DependencyProperty UriProperty =
       DependencyProperty.RegisterAttached("Uri", typeof(string), typeof(Control),
          new PropertyMetadata(null, OnNavigateToChanged));

    /// <summary>
    /// RegionName defaults to "ContentRegion", so a button that sets only Uri still navigates;
    /// changing it also re-runs the click wiring.
    /// </summary>
    public static readonly DependencyProperty RegionNameProperty =
       DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(Control),
          new PropertyMetadata("ContentRegion", OnNavigateToChanged));

    /// <summary>
    /// Sets the URI/URL to navigate to.
    /// </summary>
    /// <param name="element"></param>
    /// <param name="value"></param>
    public static void SetUri(Control element, string value)
    {
        element.SetValue(UriProperty, value);
    }

    /// <summary>
    /// Returns the URI/URL to navigate to.
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    public static string GetUri(Control element)
    {
        return (string)element.GetValue(UriProperty);
    }

    /// <summary>
    /// Sets the name of the target region in which to perform the navigation. 
    /// </summary>
    /// <param name="element"></param>
    public static void SetRegionName(Control element, string value)
    {
        element.SetValue(RegionNameProperty, value);
    }

    /// <summary>
    /// Returns the name of the target region in which to perform the navigation that has been set using SetRegionName.
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    public static string GetRegionName(Control element)
    {
        return (string)element.GetValue(RegionNameProperty);
    }

    /// <summary>
    /// Handles both Uri and RegionName changes. Detaching before attaching keeps one handler per
    /// control even when the value is set repeatedly; a blank value leaves the control with no
    /// handler. A null value leaves existing wiring untouched.
    /// </summary>
    static void OnNavigateToChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var newValue = e.NewValue as string;

        if (newValue != null)
        {
            // Only Button and RadMenuItem get wired; other controls accept the value but clicking
            // them does nothing.
            if (d is Button control)
            {
                control.Click -= ElementOnClick;

                if (!string.IsNullOrWhiteSpace(newValue))
                    control.Click += ElementOnClick;
            }
            else if (d is RadMenuItem menuItem)
            {
                menuItem.Click -= ElementOnClick;

                if (!string.IsNullOrWhiteSpace(newValue))
                    menuItem.Click += ElementOnClick;
            }
        }
    }

    /// <summary>
    /// Shared by buttons and menu items. The region manager is resolved on every click, so the
    /// container must be ready before the first click.
    /// </summary>
    private static void ElementOnClick(object sender, RoutedEventArgs e)
    {
        if (sender is Control control)
        {
            string uri = GetUri(control);
            // The fallback to "ContentRegion" applies only when RegionName was explicitly set to
            // null.
            string regionName = GetRegionName(control) ?? "ContentRegion";

            if (!string.IsNullOrWhiteSpace(uri))
                ContainerLocator.Current.Resolve<IRegionManager>()
                    .RequestNavigate(regionName, uri);
        }
    }

    private static void ElementOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
    }
}
