using System.Windows;
using Posh.FastTurns;
using Telerik.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// Edits the calculation inputs (InputsViewModel); each change recalculates the fast turns at once,
/// and Save keeps the inputs in the settings.
/// </summary>
public partial class FastTurnCalculationsView : RadPane
{
    public FastTurnCalculationsView()
    {
        InitializeComponent();
    }

    private void OnSave(object sender, RoutedEventArgs e) => InputsCollection.CacheInputs();
}
