/*
 * Builds a style for each template row, based on the app's "GridViewRowStyle" resource. When the
 * template has a background color string other than transparent, one brush is set for the normal,
 * selected and mouse-over backgrounds, so the color does not change on hover or selection.
 */
using Posh.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.GridView;

namespace Posh.App.Resources
{
    public class TemplateRowStyleSelector : StyleSelector
    {
        private static Style gridViewRowStyle;

        public override Style SelectStyle(object item, DependencyObject container)
        {
            // The base style is looked up from the first container seen and then shared by every
            // instance through the static field.
            if (gridViewRowStyle == null)
            {
                gridViewRowStyle = (Style)((FrameworkElement)container).FindResource("GridViewRowStyle");
            }

            // A fresh Style is built on every call, so setters added for one row never reach
            // another row.
            var defaultStyle = new Style(typeof(GridViewRow));
            defaultStyle.BasedOn = gridViewRowStyle;

            if (item is PofOrderTemplate template)
            {
                if (template.BackgroundColor != null)
                {
                    // The comparison is against the string form of Colors.Transparent, so only
                    // that exact text is skipped.
                    if (template.BackgroundColor != Colors.Transparent.ToString())
                    {
                        try
                        {

                            // If the color string cannot be turned into a brush, the failure is
                            // logged with the template name, and the row keeps the plain base
                            // style.
                            var rowBrush = BrushCreater.CreateBrush(template.BackgroundColor, 201);

                            defaultStyle.Setters.Add(new Setter(GridViewRow.BackgroundProperty, rowBrush));
                            defaultStyle.Setters.Add(new Setter(GridViewRow.SelectedBackgroundProperty, rowBrush));
                            defaultStyle.Setters.Add(new Setter(GridViewRow.MouseOverBackgroundProperty, rowBrush));
                        }
                        catch (System.Exception e)
                        {
                            Serilog.Log.Error("Failed to create brush {brush} for template {templateId}: {message}", template.BackgroundColor, template.TemplateName, e.Message);
                        }
                    }
                }



                // Templates with a null or transparent color still get the based-on style, while
                // items that are not templates get null.
                return defaultStyle;
            }

            return null;
        }
    }
}
