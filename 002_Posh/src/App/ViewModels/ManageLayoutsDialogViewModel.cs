/*
 * Runs a dialog that lists saved window layouts and lets the user rename or delete them. Each
 * layout is a subdirectory of the layout directory. OnDialogOpened takes that directory from the
 * dialog parameters and lists its subdirectory names. After any rename or delete, whether it
 * succeeds or fails, the list is read again from disk.
 */
using Posh.App.Core;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Linq;
using Telerik.Windows.Controls;
using System.IO;

namespace Posh.App.ViewModels
{
    public class ManageLayoutsDialogViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// This value is only used until OnDialogOpened replaces it with the "LayoutDirectory"
        /// dialog parameter.
        /// </summary>
        private string _LayoutDirectory = "C:\\Users\\devuser\\source\\repos\\posh.app\\Posh.App\\bin\\Debug\\net5.0-windows\\layout";
        /// <summary>
        /// These names are shown only until LoadLayoutNames runs.
        /// </summary>
        private string[] _layoutNames = new[] { "Test 123", "Test 456" };
        private string _SelectedLayout;

        public DelegateCommand CloseDialogCommand { get; init; }
        public DelegateCommand RenameLayoutCommand { get; init; }
        public DelegateCommand DeleteLayoutCommand { get; init; }


        public string LayoutDirectory 
        { 
            get => _LayoutDirectory; 
            set => SetProperty(ref _LayoutDirectory, value);
        }
        public string Title => "Manage Window Layouts";

        public string[] LayoutNames
        {
            get => _layoutNames;
            set => SetProperty(ref _layoutNames, value);
        }
        public string SelectedLayout 
        { 
            get => _SelectedLayout;
            set => SetProperty(ref _SelectedLayout, value);
        }


        /// <summary>
        /// ObservesProperty makes Prism re-check IsLayoutSelected whenever SelectedLayout changes,
        /// so Rename and Delete become enabled only while a layout is selected.
        /// </summary>
        public ManageLayoutsDialogViewModel()
        {
            CloseDialogCommand = new DelegateCommand(RaiseRequestClose);
            RenameLayoutCommand =
                new DelegateCommand(this.PromptRenameLayout, IsLayoutSelected)
                .ObservesProperty(() => SelectedLayout);

            DeleteLayoutCommand =
                new DelegateCommand(this.DeleteLayout, IsLayoutSelected)
                .ObservesProperty(() => SelectedLayout);
        }

        public event Action<IDialogResult> RequestClose;

        public virtual void RaiseRequestClose()
        {
            RequestClose?.Invoke(new DialogResult(ButtonResult.OK));
        }

        public virtual bool CanCloseDialog()
        {
            return true;
        }

        public virtual void OnDialogClosed()
        { }
        private void LoadLayoutNames()
        {
            // Uses only the last path segment of each subdirectory as the layout name.
            // Directory.GetDirectories throws if the directory does not exist.
            LayoutNames = Directory.GetDirectories(LayoutDirectory).Select(x => Path.GetFileName(x)).ToArray();
        }
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            // The directory must be set before the names are loaded, so these two steps have to
            // stay in this order.
            LayoutDirectory = parameters.GetValue<string>("LayoutDirectory");
            LoadLayoutNames();
        }

        public bool IsLayoutSelected() => SelectedLayout != null;

        private void DeleteLayout()
        {
            try
            {
                // Deletes the layout folder with all its contents. Any failure is shown in an
                // error dialog rather than thrown.
                Directory.Delete(Path.Join(LayoutDirectory, SelectedLayout),recursive:true);
            }
            catch(Exception ex)
            {
                InsultGenerator.ShowErrorDialog(ex, "Delete layout failed.");
            }

            // The list is reloaded even after a failure, so it always matches what is on disk.
            LoadLayoutNames();
        }

        private void PromptRenameLayout()
        {
            // The prompt is prefilled with the current name, and RenameLayout runs when the prompt
            // window closes.
            RadWindow.Prompt("Layout name:", RenameLayout, SelectedLayout);
        }

        private void RenameLayout(object newName, WindowClosedEventArgs e)
        {
            // Cancelling, or entering only whitespace, leaves the layout unchanged.
            if(!e.DialogResult.GetValueOrDefault() || string.IsNullOrWhiteSpace(e.PromptResult))
            {
                return;
            }


            var src = Path.Combine(LayoutDirectory, SelectedLayout);
            var dst = Path.Combine(LayoutDirectory, e.PromptResult);

            try
            {   

                // Renaming is done by moving the folder within the same parent. Directory.Move
                // throws, for example, if a layout with the new name already exists, and that
                // error is caught below.
                Directory.Move(src, dst);
            }
            catch (Exception ex)
            {
                InsultGenerator.ShowErrorDialog(ex, "Rename layout failed.");
            }

            LoadLayoutNames();
        }

       
    }
}
