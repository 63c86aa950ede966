using System.Windows;
using Posh.App.ViewModels;
using Telerik.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// The vehicle's order templates (OrderTemplatesViewModel): Apply puts the selected one on the
/// selected orders; with Edit on, the selected one's fields change and Save keeps them all.
/// </summary>
public partial class OrderTemplatesView : RadPane
{
    public OrderTemplatesView()
    {
        InitializeComponent();
    }

    private async void OnSave(object sender, RoutedEventArgs e) => await ((OrderTemplatesViewModel)DataContext).SaveTemplates();
}
