/*
 * Extension methods that adjust a WPF DocumentViewer showing a fixed document. FitSizeToPage zooms
 * so that one page's height fits the viewer, then sets the viewer's width from that page's aspect
 * ratio; it uses GetPageCount to reject page indexes out of range. HideScrollBars and the
 * HidePageShadows variants walk the viewer's generated visual tree through FindVisualChildren and
 * FindVisualChild, clearing margins, borders, backgrounds and effects. Those walks only find
 * something once the viewer's template has produced its visual tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace CalraRa.Surface.Helpers
    {
    public static class DocumentViewerExtensions
        {
        /// <summary>
        /// Dopasowuje zoom tak, aby bie¿¹ca strona mieœci³a siê w ca³oœci wewn¹trz DocumentViewer
        /// </summary>
        public static void FitSizeToPage(this DocumentViewer viewer, int currentPageIndex = 0)
            {
            if (!viewer.IsInitialized)
                {
                return;
                }

            int pageCount = GetPageCount(viewer);

            // GetPageCount is 0 for anything but a FixedDocumentSequence, so for other documents
            // every index is rejected and nothing changes.
            if (currentPageIndex < 0 || currentPageIndex >= pageCount)
                {
                    return;
                }
                
            var pageSize = viewer.Document.DocumentPaginator.GetPage(currentPageIndex).Size;

            double viewerHeight = viewer.ActualHeight;

            double pageHeight = pageSize.Height;

            double pageVisibleHeight = viewerHeight;

            double scrollTop = 10;
            

            /// Zoom
            double scaleToFit = ((pageVisibleHeight - scrollTop) / pageHeight) * 100;

            // Zoom is a percentage. With an ActualHeight of 810 and a page 1000 high, (810 - 10) /
            // 1000 * 100 gives 80, so the page is drawn at 80 percent.
            viewer.Zoom = scaleToFit;

            /// Dostosuj szerokoœæ
            double viewerWidth = viewer.ActualHeight;

            // This is page width over page height, so 800 by 1000 gives 0.8.
            double aspectRatio = pageSize.Width / pageSize.Height;


            viewer.Width = viewerWidth * aspectRatio; // preserve aspect
            }

        /// <summary>
        /// Pobiera iloœæ stron otwartego dokumentu DocumentViewer
        /// </summary>
        public static int GetPageCount(this DocumentViewer viewer)
            {
            // Any other document type, such as a plain FixedDocument, fails this cast and counts
            // as 0 pages.
            var fixedSequence = viewer.Document as FixedDocumentSequence;

            if (fixedSequence == null)
                {
                return 0;
                }

            // This is the total across all referenced documents: references of 3 and 5 pages give
            // 8. GetDocument(false) does not force a reload.
            return fixedSequence.References.Sum(r => r.GetDocument(false).Pages.Count);
            }

        public static void HideScrollBars(this DocumentViewer viewer)
            {
            // The search covers ScrollViewers at any depth. Hidden hides the bars while the
            // content stays scrollable.
            foreach (var scrollViewer in FindVisualChildren<ScrollViewer>(viewer))
                {
                scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                }
            }

        /// <summary>
        /// Only the first Border found depth-first inside each page view loses its background; any
        /// other Borders keep theirs.
        /// </summary>
        public static void HidePageShadows1(this DocumentViewer viewer)
            {
            foreach (var pageView in FindVisualChildren<DocumentPageView>(viewer))
                {
                pageView.Margin = new Thickness(0);

                var border = FindVisualChild<Border>(pageView);
                if (border != null)
                    {
                    border.Background = Brushes.Transparent;
                    }
                }
            }

        /// <summary>
        /// Every Border under each page view loses its background, border and margin. Then every
        /// Decorator and every FrameworkElement below gets a zero margin, so the later loops also
        /// reach elements the earlier loops handled.
        /// </summary>
        public static void HidePageShadows2(this DocumentViewer viewer)
            {
            foreach (var pageView in FindVisualChildren<DocumentPageView>(viewer))
                {
                // Usuñ marginesy samego DocumentPageView
                pageView.Margin = new Thickness(0);

                // Usuñ ramki i marginesy ramek
                foreach (var border in FindVisualChildren<Border>(pageView))
                    {
                    border.Background = Brushes.Transparent;
                    border.BorderThickness = new Thickness(0);
                    border.Margin = new Thickness(0);
                    }

                // Usuñ marginesy Decoratorów
                foreach (var decorator in FindVisualChildren<Decorator>(pageView))
                    {
                    decorator.Margin = new Thickness(0); // nie mo¿na ustawiæ BorderThickness, bo to tylko Border ma t¹ w³aœciwoœæ
                    }

                // Usuñ ewentualne marginesy samych kontrolek
                foreach (var fe in FindVisualChildren<FrameworkElement>(pageView))
                    {
                    fe.Margin = new Thickness(0);
                    }
                }
            }

        /// <summary>
        /// CleanElement runs on each page view and on every FrameworkElement beneath it, so
        /// effects, masks, margins and Border or Control borders are cleared at all depths.
        /// </summary>
        public static void HidePageShadows(this DocumentViewer viewer)
            {
            foreach (var pageView in FindVisualChildren<DocumentPageView>(viewer))
                {
                CleanElement(pageView);

                foreach (var child in FindVisualChildren<FrameworkElement>(pageView))
                    {
                    CleanElement(child);
                    }
                }
            }

        private static void CleanElement(FrameworkElement element)
            {
            if (element == null) return;

            element.Margin = new Thickness(0);

            // Usuwanie efektów, cieni, marginesów
            element.Effect = null;
            element.OpacityMask = null;

            if (element is Border border)
                {
                border.Background = Brushes.Transparent;
                border.BorderThickness = new Thickness(0);
                }

            if (element is Control control)
                {
                control.Background = Brushes.Transparent;
                control.BorderThickness = new Thickness(0);
                }
            }

        /// <summary>
        /// This is a lazy depth-first pre-order walk. Each child is yielded if it is a T, and its
        /// descendants are searched before its next sibling. A null root yields an empty sequence.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
            {
            if (depObj != null)
                {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                    {
                    var child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T t)
                        {
                        yield return t;
                        }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                        {
                        yield return childOfChild;
                        }
                    }
                }
            }

        /// <summary>
        /// This returns the first T in the same pre-order as FindVisualChildren, or null when the
        /// root is null or nothing matches.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject depObj) where T : DependencyObject
            {
            if (depObj != null)
                {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                    {
                    var child = VisualTreeHelper.GetChild(depObj, i);

                    if (child is T t)
                        return t;

                    var childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                        return childOfChild;
                    }
                }

            return null;
            }
        }
    }
