using Serilog;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using wf = System.Windows.Forms;

namespace Posh.App.Docking
{
    public class CustomToolWindow : Telerik.Windows.Controls.Docking.ToolWindow
    {
        public string Header { get; set; } = "Testing 456";

        private readonly ILogger log = Logging.ForContext("CustomToolWindow");

        protected override ContentControl GetWindowOwner() => null; // prevents window from always being on the top

        protected override void ShowWindow(bool isModal)
        {
            base.ShowWindow(isModal);  // must call base version

            // handle minimized window issue (from dragging window to bottom edge of screen)
            // https://github.com/telerik/xaml-support-tracker/issues/1638#issuecomment-633850029

            List<Rectangle> screens = wf.Screen.AllScreens.Select(s => s.WorkingArea).ToList();
            // The rectangle is built from the window's Left, Top, Width and Height, truncated to
            // int. Contains needs the whole rectangle inside one working area, so a window that
            // straddles two screens counts as off-screen.
            Rectangle windowRect = new((int)base.Left, (int)base.Top, (int)base.Width, (int)base.Height);

            bool isWindowInAnyDisplayArea = screens.Any(screen => screen.Contains(windowRect));

            // if window not in screen, set window to the top left of the main screen
            if (!isWindowInAnyDisplayArea)
            {
                // The fallback is the top-left of the primary working area. Width and height are
                // clamped only when they are larger than that area, so the moved window fits
                // entirely.
                Rectangle scr = wf.Screen.PrimaryScreen.WorkingArea;
                Top = scr.Top; // set window origin to top left of screen
                Left = scr.Left;
                if (scr.Width < Width) Width = scr.Width;   // limit window to size of screen
                if (scr.Height < Height) Height = scr.Height;
            }
        }

        #region Handle window order of appearance issues

        /// <summary>
        /// Drag enter also raises the owning window. Only OnDragEnd lowers it again.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);

            // set top window to be topmost
            Window topWindow = Window.GetWindow(this);
            if (topWindow is not null)
            {
                log.Verbose("OnDragEnter: Setting TopWindow:{title}", topWindow.Title);
                topWindow.Topmost = true;
            }
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            log.Verbose("OnDragOver");
        }

        /// <summary>
        /// Topmost is set before the base call so the window is already on top when the drag
        /// begins.
        /// </summary>
        protected override void OnDragStart(System.Windows.Point globalMousePosition, bool isResize)
        {  // make tool window the topmost window during drag
            Window topWindow = Window.GetWindow(this);
            if (topWindow is not null)
            {
                log.Verbose("DragStart: Setting TopWindow:{title}", topWindow.Title);
                topWindow.Topmost = true;
            }

            base.OnDragStart(globalMousePosition, isResize);
        }

        protected override void OnDragEnd(System.Windows.Point globalMousePosition, bool isCancel, bool isResize)
        {  // return topmost flag to normal 
            // The base call runs first, then Topmost is cleared. This happens on cancel as well,
            // because isCancel is not checked.
            base.OnDragEnd(globalMousePosition, isCancel, isResize);

            Window topWindow = Window.GetWindow(this);
            log.Verbose("OnDragEnd: Setting TopWindow:{title}", topWindow?.Title);

            if (topWindow is not null)
            {
                topWindow.Topmost = false;
            }
        }

        #endregion

    }
}
