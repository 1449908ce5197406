using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Quavilor.GaldaRio.WPF.Util
{
    /// <summary>
    /// Searches of the visual tree, usable plainly or as extensions.
    /// </summary>
    internal static class VisualTreeUtil
    {
        /// <summary>
        /// The first descendant of the given type, searched depth first; null when there is none.
        /// </summary>
        public static T GetChildByType<T>(this DependencyObject parent) where T : DependencyObject
        {
            return GetChild<T>(parent, null);
        }

        /// <summary>
        /// The first descendant of the given type with the given name, searched depth first; null
        /// when there is none.
        /// </summary>
        public static T GetChildByName<T>(this DependencyObject parent, string name) where T : FrameworkElement
        {
            return GetChild<T>(parent, name);
        }

        /// <summary>
        /// The nearest ancestor of the given type, the element itself left out; null when there is
        /// none.
        /// </summary>
        public static T FindAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject current = element == null ? null : GetParent(element);
            while (current != null)
            {
                if (current is T ancestor)
                {
                    return ancestor;
                }
                current = GetParent(current);
            }
            return null;
        }

        /// <summary>
        /// True when the ancestor is the element itself or one of its ancestors.
        /// </summary>
        public static bool HasAncestor(this DependencyObject element, DependencyObject ancestor)
        {
            if (ancestor == null)
            {
                return false;
            }

            DependencyObject current = element;
            while (current != null)
            {
                if (current == ancestor)
                {
                    return true;
                }
                current = GetParent(current);
            }
            return false;
        }

        private static T GetChild<T>(DependencyObject parent, string name) where T : DependencyObject
        {
            if (!(parent is Visual || parent is Visual3D))
            {
                return null;
            }

            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T typedChild && (name == null || (child as FrameworkElement)?.Name == name))
                {
                    return typedChild;
                }

                T descendant = GetChild<T>(child, name);
                if (descendant != null)
                {
                    return descendant;
                }
            }
            return null;
        }

        /// <summary>
        /// Content elements (text runs, hyperlinks) have no visual parent, so their logical one is
        /// taken.
        /// </summary>
        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element is Visual || element is Visual3D)
            {
                return VisualTreeHelper.GetParent(element);
            }
            return LogicalTreeHelper.GetParent(element);
        }
    }
}
