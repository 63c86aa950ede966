// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served by any registry): behaviours and event
// triggers attached to an element through Interaction.Behaviors / Interaction.Triggers, with the
// members Posh calls.
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors
{
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }
        void Attach(DependencyObject dependencyObject);
        void Detach();
    }

    /// <summary>Base of behaviours, triggers and actions: remembers the element it is attached to.
    /// A Freezable, so bindings set in XAML reach the element's DataContext.</summary>
    public abstract class AttachableBase : Freezable, IAttachedObject
    {
        protected DependencyObject AssociatedObject { get; private set; }

        DependencyObject IAttachedObject.AssociatedObject => AssociatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            // Attaching to a different element here replaces the old one without detaching it. The
            // library instead throws InvalidOperationException when an object that is already
            // attached is attached a second time.
            if (ReferenceEquals(dependencyObject, AssociatedObject)) return;
            AssociatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            if (AssociatedObject is null) return;
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class Behavior : AttachableBase { }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        /// <summary>
        /// The element's type is not checked on attach here, so a wrong element fails only at this
        /// cast. The library's Attach throws InvalidOperationException for a type mismatch.
        /// </summary>
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    public abstract class TriggerAction : AttachableBase
    {
        /// <summary>
        /// This always calls Invoke because this stub has no IsEnabled. The library's TriggerAction
        /// skips the call when IsEnabled is false.
        /// </summary>
        internal void CallInvoke(object parameter) => Invoke(parameter);

        protected abstract void Invoke(object parameter);
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    [ContentProperty(nameof(Actions))]
    public abstract class TriggerBase : AttachableBase
    {
        public TriggerActionCollection Actions { get; } = new();

        protected void InvokeActions(object parameter)
        {
            foreach (var action in Actions) action.CallInvoke(parameter);
        }

        protected override void OnAttached() => Actions.Attach(AssociatedObject);

        protected override void OnDetaching() => Actions.Detach();
    }

    /// <summary>Invokes its actions, with the event's arguments, when the associated element raises
    /// the event named EventName.</summary>
    public class EventTrigger : TriggerBase
    {
        private EventInfo _event;
        private Delegate _handler;

        public EventTrigger() { }

        public EventTrigger(string eventName) => EventName = eventName;

        /// <summary>
        /// There is no default here, so an EventTrigger without an EventName fails when it is
        /// attached. The library's EventName defaults to Loaded.
        /// </summary>
        public string EventName { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Only the associated element is listened to. The library's SourceObject and
            // SourceName, which point the trigger at another element, are not offered here.
            _event = AssociatedObject.GetType().GetEvent(EventName)
                ?? throw new ArgumentException($"{AssociatedObject.GetType().Name} has no event {EventName}");
            var onEvent = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this, onEvent);
            _event.AddEventHandler(AssociatedObject, _handler);
        }

        protected override void OnDetaching()
        {
            _event.RemoveEventHandler(AssociatedObject, _handler);
            base.OnDetaching();
        }

        private void OnEvent(object sender, EventArgs e) => InvokeActions(e);
    }

    /// <summary>A collection that attaches its items to the element it is attached to, and attaches
    /// or detaches items added or removed later.</summary>
    public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject where T : DependencyObject, IAttachedObject
    {
        private readonly List<T> _attached = new();

        protected AttachableCollection() => ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;

        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (ReferenceEquals(dependencyObject, AssociatedObject)) return;
            AssociatedObject = dependencyObject;
            foreach (var item in this) AttachItem(item);
        }

        public void Detach()
        {
            foreach (var item in _attached.ToArray()) DetachItem(item);
            AssociatedObject = null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var item in _attached.Except(this).ToArray()) DetachItem(item);
            if (AssociatedObject is null) return;
            foreach (var item in this.Except(_attached).ToArray()) AttachItem(item);
        }

        private void AttachItem(T item)
        {
            _attached.Add(item);
            item.Attach(AssociatedObject);
        }

        private void DetachItem(T item)
        {
            _attached.Remove(item);
            item.Detach();
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        protected override Freezable CreateInstanceCore() => new BehaviorCollection();
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        protected override Freezable CreateInstanceCore() => new TriggerCollection();
    }

    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        protected override Freezable CreateInstanceCore() => new TriggerActionCollection();
    }

    /// <summary>The attached collections XAML fills through Interaction.Behaviors and
    /// Interaction.Triggers; each is attached to its element when first asked for.</summary>
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject obj) => GetCollection<BehaviorCollection>(obj, BehaviorsProperty);

        public static TriggerCollection GetTriggers(DependencyObject obj) => GetCollection<TriggerCollection>(obj, TriggersProperty);

        private static T GetCollection<T>(DependencyObject obj, DependencyProperty property) where T : Freezable, IAttachedObject, new()
        {
            if (obj.GetValue(property) is not T collection)
            {
                collection = new T();
                obj.SetValue(property, collection);
                collection.Attach(obj);
            }
            return collection;
        }
    }
}
