// Stand-in for Prism.Wpf's dialog service (Prism is not served by any registry): a dialog view
// registered by name is shown modally in a plain window, with its view model as IDialogAware.
using System.Windows;
using System.Windows.Data;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Services.Dialogs
{
    public enum ButtonResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
    }

    public interface IDialogParameters
    {
        bool ContainsKey(string key);
        T GetValue<T>(string key);
        bool TryGetValue<T>(string key, out T value);
    }

    public class DialogParameters : Dictionary<string, object>, IDialogParameters
    {
        public T GetValue<T>(string key) => TryGetValue<T>(key, out var value) ? value : default;

        public bool TryGetValue<T>(string key, out T value)
        {
            var found = TryGetValue(key, out var item) && item is T;
            value = found ? (T)item : default;
            return found;
        }
    }

    public interface IDialogResult
    {
        ButtonResult Result { get; }
        IDialogParameters Parameters { get; }
    }

    public class DialogResult(ButtonResult result, IDialogParameters parameters) : IDialogResult
    {
        public DialogResult(ButtonResult result) : this(result, new DialogParameters()) { }

        public ButtonResult Result { get; } = result;

        public IDialogParameters Parameters { get; } = parameters;
    }

    public interface IDialogAware
    {
        string Title { get; }
        event Action<IDialogResult> RequestClose;
        bool CanCloseDialog();
        void OnDialogClosed();
        void OnDialogOpened(IDialogParameters parameters);
    }

    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public static class IDialogServiceExtensions
    {
        public static void ShowDialog(this IDialogService dialogService, string name) =>
            dialogService.ShowDialog(name, new DialogParameters(), null);
    }

    /// <summary>Resolves the dialog view registered under the name, shows it modally in a window
    /// titled by its view model, and hands the result the view model closed it with (None when the
    /// window was closed otherwise) to the callback.</summary>
    public class DialogService : IDialogService
    {
        private readonly IContainerExtension _container;

        public DialogService(IContainerExtension container) => _container = container;

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            var view = (FrameworkElement)_container.Resolve(typeof(object), name);
            ViewModelLocator.AutoWire(view);
            var dialog = (IDialogAware)view.DataContext;
            // Opened before the window binds its title to the view model, as Prism does.
            dialog.OnDialogOpened(parameters ?? new DialogParameters());
            IDialogResult result = null;

            var window = new Window
            {
                Content = view,
                DataContext = dialog,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
            };
            window.SetBinding(Window.TitleProperty, new Binding(nameof(IDialogAware.Title)));
            var owner = Application.Current?.MainWindow;
            if (owner is { IsVisible: true } && owner != window)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            Action<IDialogResult> requestClose = r =>
            {
                result = r;
                window.Close();
            };
            dialog.RequestClose += requestClose;
            window.Closing += (_, e) => e.Cancel = !dialog.CanCloseDialog();
            window.Closed += (_, _) =>
            {
                dialog.RequestClose -= requestClose;
                dialog.OnDialogClosed();
                callback?.Invoke(result ?? new DialogResult(ButtonResult.None));
            };

            window.ShowDialog();
        }
    }
}
