/*
 * Document pane whose mouse-enter handling only calls ChangeVisualState(true), skipping the base
 * handler.
 */
using System.Windows.Input;
using Precision.Common;
using Telerik.Windows.Controls;

namespace Posh.App;

public class GalmevanPane : RadDocumentPane
{
    protected override void OnMouseEnter(MouseEventArgs e)
    {
        ChangeVisualState(true);
    }
}
