using Prism.Commands;
using Prism.Services.Dialogs;

namespace Posh.App.ViewModels;

/// <summary>
/// Asks, before the order form is cleared, whether its new and changed orders are saved first: Save
/// closes with OK, Don't Save with Cancel.
/// </summary>
public class SavePromptDialogViewModel : IDialogAware
{
    public SavePromptDialogViewModel()
    {
        SaveCommand = new DelegateCommand(() => RequestClose?.Invoke(new DialogResult(ButtonResult.OK)));
        DiscardCommand = new DelegateCommand(() => RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel)));
    }

    public event Action<IDialogResult> RequestClose;

    public string Title => "Save Orders";

    public DelegateCommand SaveCommand { get; }

    public DelegateCommand DiscardCommand { get; }

    public bool CanCloseDialog() => true;

    public void OnDialogClosed()
    {
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
    }
}
