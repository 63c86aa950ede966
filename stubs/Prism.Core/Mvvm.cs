// Stand-in for Prism.Core's Prism.Mvvm, Prism.Commands and Prism.Navigation (Prism is not served
// by any registry): the members Posh calls.
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>Finds the view model type of a view: one registered for it, else by naming convention
    /// (Views.XView or Views.X gives ViewModels.XViewModel).</summary>
    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<Type, Type> registered = new();

        public static void Register<TView, TViewModel>() => registered[typeof(TView)] = typeof(TViewModel);

        public static Type GetViewModelType(Type viewType)
        {
            if (registered.TryGetValue(viewType, out var viewModel)) return viewModel;
            var name = viewType.FullName!.Replace(".Views.", ".ViewModels.");
            var suffix = name.EndsWith("View") ? "Model" : "ViewModel";
            return viewType.Assembly.GetType(name + suffix);
        }
    }
}

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public DelegateCommand(Action execute) : this(execute, () => true) { }

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute();

        public void Execute(object parameter) => _execute();

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>Raises CanExecuteChanged whenever the property read by the expression changes.</summary>
        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            var member = (MemberExpression)propertyExpression.Body;
            // Only a property read directly off a captured object is observed. Any other
            // expression, such as a nested path like Model.Name, subscribes to nothing, whereas
            // Prism observes each link of the path.
            if (member.Expression is ConstantExpression { Value: INotifyPropertyChanged owner })
            {
                owner.PropertyChanged += (_, e) =>
                {
                    if (e.PropertyName == member.Member.Name) RaiseCanExecuteChanged();
                };
            }
            return this;
        }
    }

    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public DelegateCommand(Action<T> execute) => _execute = execute;

        /// <summary>
        /// Handlers are discarded, so CanExecuteChanged never fires for this generic command.
        /// Prism's DelegateCommand&lt;T&gt; raises it through RaiseCanExecuteChanged.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute((T)parameter);
    }
}

namespace Prism.Navigation
{
    public interface IDestructible
    {
        void Destroy();
    }
}
