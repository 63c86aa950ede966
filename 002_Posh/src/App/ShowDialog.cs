using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;
using Prism.Services.Dialogs;

namespace Posh.App;

/// <summary>
/// Represents an attached property that specifies the name/URI to open as a dialog.
/// <example>
///  <![CDATA[
/// In order to use the XAML attached behavior is necessary to add a namespace reference to the behavior class, for example:
/// xmlns:local="clr-namespace:Posh.App"
/// 
/// Then on any button just set the property local:ShowDialog.DialogName to the name of the view/URI to open as dialog:
///
/// <Button local:ShowDialog.DialogName="ViewA" Height="100" Width="100" Content="ViewA" />
/// ]]>    
/// </example>
/// </summary>
public static class ShowDialog
{
    // Using a DependencyProperty as the backing store for DialogName.
    // This enables animation, styling, binding, etc... 
    public static readonly DependencyProperty DialogNameProperty =
       DependencyProperty.RegisterAttached("DialogName", typeof(string), typeof(ShowDialog),
          new  PropertyMetadata(null, OnDialogNameChanged));

    /// <summary>
    /// Sets the name/URI to be used for the dialog.
    /// </summary>
    /// <param name="element"></param>
    /// <param name="value"></param>
    public static void SetDialogName(Button element, string value)
    {
        element.SetValue(DialogNameProperty, value);
    }

    /// <summary>
    /// Returns the name/URI to be used for the dialog.
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    public static string GetDialogName(Button element)
    {
        return (string)element.GetValue(DialogNameProperty);
    }

    /// <summary>
    /// Only Buttons are wired. A null value skips the detach, so the previous handler stays
    /// attached.
    /// </summary>
    static void OnDialogNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is Button control)
        {
            if (e.NewValue is string newValue)
            {
                control.Click -= ElementOnClick;

                if (!string.IsNullOrWhiteSpace(newValue))
                    control.Click += ElementOnClick;
            }
        }
    }

    /// <summary>
    /// ShowDialog blocks until the dialog is closed; a blank name does nothing.
    /// </summary>
    private static void ElementOnClick(object sender, RoutedEventArgs e)
    {
        if (sender is Button control)
        {
            string uri = GetDialogName(control);

            if (!string.IsNullOrWhiteSpace(uri))
                ContainerLocator.Current.Resolve<IDialogService>().ShowDialog(uri);
        }
    }
}
