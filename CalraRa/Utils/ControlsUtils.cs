/*
 * Lazily yields every descendant of type T below depObj in depth-first order, each parent before
 * its own children; depObj itself is never yielded, and null yields nothing.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace CalraRa.Utils
{
    public static class ControlsUtils
    {
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    // Recurses into every child, matching or not, so matches nested under
                    // non-matching containers are found too.
                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }
    }

}
