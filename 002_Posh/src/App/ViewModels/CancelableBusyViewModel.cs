/*
 * A view model for a cancellable busy state: the Cancel command signals the single token source
 * each instance creates, and Message is bindable text.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Threading;

namespace Posh.App.ViewModels
{
    public partial class CancelableBusyViewModel : ObservableObject
    {
        public CancellationTokenSource CancellationTokenSource { get; } = new CancellationTokenSource();

        [ObservableProperty]
        string message;

        [RelayCommand]
        public void Cancel()
        {
            CancellationTokenSource.Cancel();
        }
    }
}
