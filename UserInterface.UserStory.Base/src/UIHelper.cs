using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    public static class UIHelper
    {
        /// <summary>
        /// The nearest element of type T above the given one in the visual tree, or null.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);

            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent as T;
        }

        /// <summary>
        /// The elements of type T below the given one in the logical tree, so those on tab pages
        /// not shown are found too. An element found is not searched further: it answers for the
        /// elements it holds.
        /// </summary>
        public static IEnumerable<T> FindChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                var found = child as T;

                if (found != null)
                {
                    yield return found;
                }
                else if (child is DependencyObject)
                {
                    foreach (T descendant in FindChildren<T>((DependencyObject)child))
                    {
                        yield return descendant;
                    }
                }
            }
        }
    }
}
