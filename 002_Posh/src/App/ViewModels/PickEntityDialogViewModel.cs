/*
 * Backs a Prism dialog that lists the commitments passed in under the "Commitments" key. It hands
 * the chosen one back under the "Selection" key with an OK result. Both keys must match those used
 * by the code that opens "PickEntityDialog".
 */
using System;
using System.Collections.ObjectModel;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

using Prism.Services.Dialogs;

using Precision.Common;

using Posh.Messages;
using Posh.Orders;

namespace Posh.App.ViewModels
{
    public class PickEntityDialogViewModel : 
        ObservableObject, 
        IDialogAware
    {
        public event Action<IDialogResult>? RequestClose;

        public string Title => "Select an Entity";

        public ObservableCollection<WholesaleOtdCommitment> Commitments { get; } =
            new ObservableCollection<WholesaleOtdCommitment>();

        public void SelectAndClose(WholesaleOtdCommitment selection)
        {
            DialogParameters results = new();
            results.Add("Selection", selection);

            RequestClose?.Invoke(new DialogResult(ButtonResult.OK, results));
        }

        public bool CanCloseDialog() => true;

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Items are appended, not replaced. A missing key or a value of another type leaves
            // the list unchanged.
            if (parameters.TryGetValue<WholesaleOtdCommitment[]>(
                "Commitments",
                out WholesaleOtdCommitment[] c))
            {
                c.ForEach(c => Commitments.Add(c));
            }
        }
    }
}
