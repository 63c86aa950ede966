/*
 * Code-behind whose constructor only loads the widget's XAML content.
 */
using System.Windows.Controls;

namespace Posh.App.Views;

public partial class OrderProgressWidget : UserControl
{
    public OrderProgressWidget()
    {
        InitializeComponent();
    }
}
