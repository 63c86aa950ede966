/*
 * Code-behind whose constructor only loads the control's XAML content.
 */
using System.Windows.Controls;

namespace Posh.App.Views;

public partial class NetworkStatusControl : UserControl
{
    public NetworkStatusControl()
    {
        InitializeComponent();
    }
}
