// Stand-in for Telerik UI for WPF (not served by any registry): RadPropertyGrid, with the members
// Posh calls. It lists the item's properties as plain WPF labels, text boxes and check boxes.
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>Edits the public read-write properties of Item in their Display order, under their
    /// Display group names, each labelled with its Display name and described in its tooltip: a check
    /// box for a flag, a text box for a value, and for an object its own properties beneath its name.</summary>
    public class RadPropertyGrid : ContentControl
    {
        public static readonly DependencyProperty ItemProperty =
            DependencyProperty.Register(nameof(Item), typeof(object), typeof(RadPropertyGrid),
                new PropertyMetadata(null, (d, e) => ((RadPropertyGrid)d).Content = CreateEditors(e.NewValue)));

        public object Item
        {
            get => GetValue(ItemProperty);
            set => SetValue(ItemProperty, value);
        }

        private static StackPanel CreateEditors(object item)
        {
            var panel = new StackPanel();
            if (item == null) return panel;
            var properties = item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                .Select(p => (Property: p, Display: p.GetCustomAttribute<DisplayAttribute>()))
                .OrderBy(x => x.Display?.GetOrder() ?? int.MaxValue);
            foreach (var group in properties.GroupBy(x => x.Display?.GetGroupName()))
            {
                if (group.Key != null)
                    panel.Children.Add(new TextBlock { Text = group.Key, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 8, 0, 2) });
                foreach (var (property, display) in group)
                    panel.Children.Add(CreateEditor(item, property, display));
            }
            return panel;
        }

        private static FrameworkElement CreateEditor(object item, PropertyInfo property, DisplayAttribute display)
        {
            var name = display?.GetName() ?? property.Name;
            var type = property.PropertyType;
            if (!type.IsValueType && type != typeof(string))
                return new Expander { Header = name, Content = new RadPropertyGrid { Item = property.GetValue(item), Margin = new Thickness(16, 0, 0, 0) } };

            var binding = new Binding(property.Name) { Source = item, Mode = BindingMode.TwoWay };
            Control editor = type == typeof(bool) ? new CheckBox() : new TextBox { Width = 120 };
            editor.SetBinding(editor is CheckBox ? ToggleButton.IsCheckedProperty : TextBox.TextProperty, binding);
            var row = new DockPanel { Margin = new Thickness(0, 1, 0, 1), ToolTip = display?.GetDescription() };
            row.Children.Add(new TextBlock { Text = name, Width = 300, VerticalAlignment = VerticalAlignment.Center });
            row.Children.Add(editor);
            return row;
        }
    }
}
