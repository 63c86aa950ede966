// Stand-in for Telerik UI for WPF (not served by any registry): RadDocking and namespace
// Telerik.Windows.Controls.Docking, with the members Posh calls. The docking shows its panes as
// tabs of one pane group (WPF's TabControl); it has no floating or dragging, and its layout file is
// the panes' order.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Telerik.Windows.Controls.Docking;

namespace Telerik.Windows.Controls
{
    /// <summary>Makes a pane for each item of PanesSource through DockingPanesFactory and removes it
    /// when the item goes.</summary>
    public class RadDocking : ContentControl
    {
        public static readonly DependencyProperty SerializationTagProperty =
            DependencyProperty.RegisterAttached("SerializationTag", typeof(string), typeof(RadDocking));

        private readonly Dictionary<object, RadPane> _panes = new();
        private readonly ObservableCollection<object> _splitItems = new();
        private IEnumerable _panesSource;

        public static string GetSerializationTag(DependencyObject element) => (string)element.GetValue(SerializationTagProperty);

        public static void SetSerializationTag(DependencyObject element, string value) => element.SetValue(SerializationTagProperty, value);

        public DockingPanesFactory DockingPanesFactory { get; set; } = new();

        public DefaultGeneratedItemsFactory GeneratedItemsFactory { get; set; } = new();

        public DockingNavigator Navigator { get; set; }

        public IEnumerable SplitItems => _splitItems;

        public IEnumerable PanesSource
        {
            get => _panesSource;
            set
            {
                if (_panesSource is INotifyCollectionChanged old) old.CollectionChanged -= OnPanesSourceChanged;
                foreach (var item in _panes.Keys.ToArray()) RemoveItem(item);
                _panesSource = value;
                if (value is INotifyCollectionChanged changing) changing.CollectionChanged += OnPanesSourceChanged;
                foreach (var item in value?.Cast<object>() ?? Enumerable.Empty<object>()) AddItem(item);
            }
        }

        public event EventHandler<LayoutSerializationCustomLoadingEventArgs> CustomElementLoading;
        public event EventHandler<ElementCreatedEventArgs> PaneGroupCreated;
        public event EventHandler<ElementCreatedEventArgs> SplitContainerCreated;
        public event EventHandler<StateChangeEventArgs> PreviewClose;
        public event EventHandler<StateChangeEventArgs> Close;
        public event EventHandler<ActivePangeChangedEventArgs> ActivePaneChanged;

        /// <summary>Writes the layout: the panes in their order, each by its serialization tag.</summary>
        public void SaveLayout(Stream destination) =>
            new XElement("RadDocking", _splitItems.OfType<RadSplitContainer>()
                    .SelectMany(s => s.Items.OfType<RadPaneGroup>())
                    .SelectMany(g => g.Items.OfType<RadPane>())
                    .Select(p => new XElement("RadPane", new XAttribute("SerializationTag", GetSerializationTag(p) ?? ""))))
                .Save(destination);

        /// <summary>Reads a layout: asks for each saved pane through CustomElementLoading and places
        /// the panes handed in, in the saved order.</summary>
        public void LoadLayout(Stream source)
        {
            foreach (var element in XElement.Load(source).Elements("RadPane"))
            {
                var args = new LayoutSerializationCustomLoadingEventArgs((string)element.Attribute("SerializationTag"), null);
                CustomElementLoading?.Invoke(this, args);
                if (!args.Cancel && args.AffectedElement is RadPane pane)
                {
                    pane.RemoveFromParent();
                    DefaultGroup().Items.Add(pane);
                }
            }
        }

        /// <summary>The pane group new panes go to, made (in a split container) on first use.</summary>
        internal RadPaneGroup DefaultGroup()
        {
            var existing = _splitItems.OfType<RadSplitContainer>().SelectMany(s => s.Items.OfType<RadPaneGroup>()).FirstOrDefault();
            if (existing != null) return existing;
            var container = new RadSplitContainer();
            var group = new RadPaneGroup();
            group.SelectionChanged += (_, e) => ActivePaneChanged?.Invoke(this,
                new ActivePangeChangedEventArgs(e.AddedItems.OfType<RadPane>().FirstOrDefault()) { Source = this });
            container.Items.Add(group);
            _splitItems.Add(container);
            Content = container;
            SplitContainerCreated?.Invoke(this, new ElementCreatedEventArgs(container));
            PaneGroupCreated?.Invoke(this, new ElementCreatedEventArgs(group));
            return group;
        }

        private void OnPanesSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                PanesSource = _panesSource;
                return;
            }
            foreach (var item in e.OldItems ?? Array.Empty<object>()) RemoveItem(item);
            foreach (var item in e.NewItems ?? Array.Empty<object>()) AddItem(item);
        }

        private void AddItem(object item)
        {
            var pane = DockingPanesFactory.GetPaneFromItem(this, item);
            _panes[item] = pane;
            DockingPanesFactory.AddPane(this, pane);
        }

        private void RemoveItem(object item)
        {
            if (_panes.Remove(item, out var pane)) DockingPanesFactory.RemovePane(pane);
        }
    }

    public class RadPane : TabItem
    {
        protected virtual void ChangeVisualState(bool useTransitions) => VisualStateManager.GoToState(this, IsMouseOver ? "MouseOver" : "Normal", useTransitions);

        public void RemoveFromParent() => (Parent as ItemsControl)?.Items.Remove(this);
    }

    public class RadDocumentPane : RadPane { }

    public class RadPaneGroup : TabControl { }

    public class RadSplitContainer : ItemsControl { }

    public class DockingNavigator : Control
    {
        public event EventHandler<NavigatorOpeningEventArgs> Opening;
    }

    public class LayoutSerializationCustomLoadingEventArgs(string affectedElementSerializationTag, DependencyObject affectedElement) : EventArgs
    {
        public string AffectedElementSerializationTag { get; } = affectedElementSerializationTag;

        public DependencyObject AffectedElement { get; private set; } = affectedElement;

        public bool Cancel { get; set; }

        public void SetAffectedElement(DependencyObject element) => AffectedElement = element;
    }
}

namespace Telerik.Windows.Controls.Docking
{
    public class StateChangeEventArgs(IEnumerable<RadPane> panes) : RadRoutedEventArgs
    {
        public IEnumerable<RadPane> Panes { get; } = panes;
    }

    public class ActivePangeChangedEventArgs(RadPane newPane) : RadRoutedEventArgs
    {
        public RadPane NewPane { get; } = newPane;
    }

    public class ElementCreatedEventArgs(DependencyObject createdElement) : EventArgs
    {
        public DependencyObject CreatedElement { get; } = createdElement;
    }

    public class NavigatorOpeningEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public class NavigatorItemViewModel(object header)
    {
        public object Header { get; } = header;
    }

    public class NavigatorViewModel
    {
        public IEnumerable<NavigatorItemViewModel> ActiveDocumentsModels { get; } = new ObservableCollection<NavigatorItemViewModel>();

        public IEnumerable<NavigatorItemViewModel> ActivePanesModels { get; } = new ObservableCollection<NavigatorItemViewModel>();

        public ObservableCollection<NavigatorItemViewModel> ItemModels { get; } = new();

        public NavigatorItemViewModel SelectedModel { get; set; }
    }

    /// <summary>Turns the docking's PanesSource items into panes and places them.</summary>
    public class DockingPanesFactory
    {
        /// <summary>The item itself when it is a pane, else null.</summary>
        protected internal virtual RadPane GetPaneFromItem(RadDocking docking, object item) => item as RadPane;

        /// <summary>Adds the pane to the docking's pane group and selects it.</summary>
        protected internal virtual void AddPane(RadDocking radDocking, RadPane pane)
        {
            var group = radDocking.DefaultGroup();
            group.Items.Add(pane);
            group.SelectedItem = pane;
        }

        protected internal virtual void RemovePane(RadPane pane) => pane.RemoveFromParent();
    }

    public class DefaultGeneratedItemsFactory
    {
        public virtual ToolWindow CreateToolWindow() => new();
    }

    /// <summary>A floating window of the docking: its content in a window at Left, Top.</summary>
    public class ToolWindow : HeaderedContentControl
    {
        private Window _window;

        public double Left { get; set; }

        public double Top { get; set; }

        /// <summary>The window the tool window stays above; null for none.</summary>
        protected virtual ContentControl GetWindowOwner() => Application.Current?.MainWindow;

        protected virtual void ShowWindow(bool isModal)
        {
            _window ??= new Window { Content = this, Left = Left, Top = Top, Width = Width, Height = Height, Title = Header?.ToString(), Owner = GetWindowOwner() as Window };
            if (isModal) _window.ShowDialog();
            else _window.Show();
        }

        protected virtual void OnDragStart(Point globalMousePosition, bool isResize) { }

        protected virtual void OnDragEnd(Point globalMousePosition, bool isCancel, bool isResize) { }
    }
}
