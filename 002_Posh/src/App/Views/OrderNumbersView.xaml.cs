using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using Posh.Messages;
using Posh.Orders;
using Telerik.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// The dealer's next order numbers (OrderNumbersViewModel); Use makes one the order form's next
/// number (NextOrderNumberMessage).
/// </summary>
public partial class OrderNumbersView : RadPane
{
    public OrderNumbersView()
    {
        InitializeComponent();
    }

    private void OnUse(object sender, RoutedEventArgs e) =>
        WeakReferenceMessenger.Default.Send(new NextOrderNumberMessage(((LastOrderNumber)((FrameworkElement)sender).DataContext).OrderNumber));
}
