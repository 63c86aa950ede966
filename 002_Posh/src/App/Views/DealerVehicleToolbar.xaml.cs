/*
 * Code-behind whose constructor only loads the toolbar's XAML content.
 */
using System.Windows.Controls;

namespace Posh.App.Views;

public partial class DealerVehicleToolbar : UserControl
{
    public DealerVehicleToolbar()
    {
        InitializeComponent();
    }
}
