using System.Windows;
using System.Windows.Controls;
using Posh.App.ViewModels;
using Posh.Orders;

namespace Posh.App.Views;

/// <summary>
/// Picks the commitment an order update is for, among those it fits (PickEntityDialogViewModel).
/// </summary>
public partial class PickEntityDialog : UserControl
{
    public PickEntityDialog()
    {
        InitializeComponent();
    }

    private void OnPick(object sender, RoutedEventArgs e) =>
        ((PickEntityDialogViewModel)DataContext).SelectAndClose((WholesaleOtdCommitment)((FrameworkElement)sender).DataContext);
}
