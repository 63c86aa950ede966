using Posh.Orders.Resources;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using static Posh.Orders.GetEntryExtension;
using Feature = Posh.Orders.Feature;

namespace Posh.App.Resources
{
    /// <summary>
    /// Picks a cell style from the entry's audit and rule states, falling back to the column's own
    /// background colour when neither gives a style.
    /// </summary>
    public class RulesStyleSelector : StyleSelector
    {
        /// <summary>
        /// Keyed by colour string, so columns sharing a background colour share one Style instance.
        /// </summary>
        private static Dictionary<string, Style> defaultStyles = new Dictionary<string, Style>();

        public static readonly RulesStyleSelector Default = new();

        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style style = null;

            if (container is GridViewCell cell)
            {
                var feature = cell.GetEntry();
                if (feature == null)
                {
                    // Cells with no entry get no style at all, not even the column background.
                    return null;
                }

                style = GetCellStyleForFeature(feature);
                if (style == null)
                {
                    //we want to fall back on entry background colore if no rules
                    //but we cache our styles so each column only has on instance.
                    style = CreateDefaultStyle(cell.Column);
                }
            }

            return style;
        }

        private Style CreateDefaultStyle(GridViewColumn column)
        {
            var details = column.GetColumnDetail();
            var colorString = details.BackgroundColor;
            if (colorString == null)
            {
                return null;
            }

            // A colour already seen returns its cached style before any brush is built.
            if (defaultStyles.TryGetValue(colorString, out var existingStyle))
            {
                return existingStyle;
            }

            // The brush is only built for a colour not yet in the cache.
            var brush = BrushCreater.CreateBrush(colorString, 201);

            Serilog.Log.Debug("Creating Default Style for {column}", column.Header);
            if (!defaultStyles.TryGetValue(colorString, out var defaultStyle))
            {
                defaultStyle = new Style(typeof(GridViewCell))
                {
                    BasedOn = Application.Current.Resources["GridViewCellStyle"] as Style
                };
                defaultStyle.Setters.Add(new Setter(GridViewCell.BackgroundProperty, brush));
                defaultStyles[colorString] = defaultStyle;
            }

            return defaultStyle;
        }

        public static Style GetCellStyleForFeature(Feature feature)
        {
            // Audit state wins over rule state; the rule style is only looked at when the audit
            // gives none.
            var style = GetAuditCellStyle(feature);
            if (style == null)
            {
                style = GetRuleCellStyle(feature);
            }

            // A rule success audit replaces any style found, but only when some style was found.
            if (style != null && feature.ValidationInfo.AuditState == ValidationStates.RULE_SUCCESS)
            {
                //takes prority over rule stlye.
                style = CellStyles.AuditSuccessStyle;
            }

            return style;
        }

        /// <summary>
        /// Rule validation of a cell
        /// </summary>
        /// <param name="entry">An order entry</param>
        /// <returns>The style we wan't to apply to the grid view cell</returns>
        private static Style GetRuleCellStyle(Feature entry)
        {
            // Rule states not listed here give null, which lets the column background show.
            return entry.ValidationInfo.RuleState switch
            {
                ValidationStates.PROPOSED_ADD => CellStyles.RuleAddStyle,
                ValidationStates.COMPLIANCE_WARN => CellStyles.WarningStyle,
                ValidationStates.COMPLIANCE_ERROR => CellStyles.ErrorStyle,
                ValidationStates.EXTERNAL_RESPONSE => CellStyles.InfoStyle,
                _ => null,
            };
        }

        /// <summary>
        /// Audit validation of a cell
        /// </summary>
        /// <param name="entry">An order entry</param>
        /// <returns>The style we wan't to apply to the grid view cell</returns>
        private static Style GetAuditCellStyle(Feature entry)
        {
            //style the cell based on it's audit state.
            return entry.ValidationInfo.AuditState switch
            {
                ValidationStates.PROPOSED_REMOVE => CellStyles.RemoveStyle,
                ValidationStates.ORDER_DATA_MISMATCH => CellStyles.ErrorStyle,
                ValidationStates.ORDER_ONLY => CellStyles.ErrorStyle,
                ValidationStates.RULE_SUCCESS => CellStyles.AuditSuccessStyle,
                _ => null,
            };
        }
    }
}
