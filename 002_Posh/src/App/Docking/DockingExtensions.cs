using System;
using System.Windows;
using Telerik.Windows.Controls;

namespace Posh.App.Docking
{
    public static class DockingExtensions
    {
        /// <summary>
        /// A null element does nothing. This ends the upward walk at the root.
        /// </summary>
        public static void EnsureDockingElementHasSerializationTag(this DependencyObject element, bool verifyParents)
        {
            if (element is null)
                return;

            string tag = RadDocking.GetSerializationTag(element);
            if (tag is null)
            {
                // A missing tag gets a new GUID, and an existing tag is never replaced, so tags
                // stay stable across repeated calls.
                tag = Guid.NewGuid().ToString();
                RadDocking.SetSerializationTag(element, tag);
            }

            // Go up the tree - This ensure all the panes and their parents to get a Tag
            // The tree was restored from serialized layout, but should still get ID's from the created DependencyObjects
            if (verifyParents)
            {
                // The walk continues only through panes, split containers and pane groups. Any
                // other parent still gets a tag, but the walk stops there.
                if (element is RadPane pane)
                    (pane.Parent).EnsureDockingElementHasSerializationTag(true);
                else if (element is RadSplitContainer childSplitContainer)
                    (childSplitContainer.Parent).EnsureDockingElementHasSerializationTag(true);
                else if (element is RadPaneGroup paneGroup)
                    (paneGroup.Parent).EnsureDockingElementHasSerializationTag(true);
            }
        }

        /// <summary>
        /// Builds the path root-first by prepending each ancestor's tag. The view's own tag is not
        /// included. For example, group G in container S in docking D gives "D|S|G". A null tag
        /// leaves an empty segment between separators.
        /// </summary>
        public static string GetSerializationTagPath(this RadPane view)
        {
            var path = string.Empty;

            // Find the full tree structure of this view - Traverse the items parent - Find the parent tree
            var parent = view.Parent;
            while (parent != null)
            {
                var tag = RadDocking.GetSerializationTag(parent);

                if (parent is RadPane p)
                {
                    parent = p.Parent;
                }
                else if (parent is RadSplitContainer rsc)
                {
                    parent = rsc.Parent;
                }
                else if (parent is RadPaneGroup pg)
                {
                    parent = pg.Parent;
                }
                else if (parent is RadDocumentPane d)
                {
                    parent = d.Parent;
                }
                else
                {
                    // The first ancestor of any other type is included in the path, and then the
                    // walk stops.
                    parent = null;
                }

                path = $"{tag}|{path}";

                if (parent == null)
                    break;
            }

            return path.Trim('|');
        }
    }
}
