/*
 * Finds the first Image or TextBlock anywhere inside a Border by a depth-first walk of the WPF
 * visual tree. It returns null when the border is null or holds no match.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CalraRa.Surface.Helpers
    {
    public static class UIHelper
        {
        public static Image FindImageInBorder(Border border)
            {
            return FindChild<Image>(border);
            }

        public static TextBlock FindTextBlockInBorder(Border border)
            {
            // Szukamy TextBlock wewn¹trz Borderu
            return FindChild<TextBlock>(border);
            }

        public static T FindChild<T>(DependencyObject parent) where T : DependencyObject
            {
            if (parent == null) return null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childrenCount; i++)
                {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                // A match at this level is returned before its own descendants are searched, so
                // the result is the first match in pre-order.
                if (child is T)
                    return (T)child;

                T result = FindChild<T>(child);
                if (result != null)
                    return result;
                }

            return null;
            }
        }
    }
