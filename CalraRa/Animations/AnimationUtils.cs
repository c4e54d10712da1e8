/*
 * Static helpers for switching between controls stacked on a Canvas. HideExcept hides all but one
 * control and notifies those that implement ISurface. BringToFront renumbers the z-order so the
 * chosen control sits above those still showing. FadeIn and FadeOut run one-shot opacity
 * animations. FadeInAnim and the slide transitions call BringToFront as they start and HideExcept
 * once the incoming control is fully in place; EmptyAnim calls both at once.
 */
using CalraRa.Surface;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace CalraRa.Animations
{
    static class AnimationUtils
    {
        /// <summary>
        /// Both Opacity 0 and Hidden are set, so BringToFront and the fade transitions treat the
        /// control as not showing. Any exception, such as a cast failure on an item that is not a
        /// UserControl, is ignored, and the rest of the list is left untouched.
        /// </summary>
        public static void HideExcept(UserControl frontUserControl, ArrayList allControls)
        {
            try
            {
                foreach (UserControl control in allControls)
                {
                    if (control != frontUserControl)
                    {
                        control.Opacity = 0;
                        control.Visibility = Visibility.Hidden;
                        if (control is ISurface)
                        {
                            ((ISurface)control).WasHidden();
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Only the other controls that are visible with opacity above 0 are renumbered, counting
        /// from 0 in list order, and the front control takes the next number. Example: [A visible,
        /// B hidden, C front] gives A 0 and C 1, and B keeps its old index. The front control gets
        /// its index even when it is not in the list.
        /// </summary>
        public static void BringToFront(UserControl frontUserControl, ArrayList allControls)
        {
            try
            {
                int zIndex = 0;
                foreach (UserControl control in allControls)
                {
                    if (control != frontUserControl)
                    {
                        if (control.Visibility == Visibility.Visible && control.Opacity > 0.0)
                        {
                            Canvas.SetZIndex(control, zIndex);
                            zIndex++;
                        }
                    }
                }
                Canvas.SetZIndex(frontUserControl, zIndex);
            }
            catch (Exception) { }
        }

        public static void FadeIn(UserControl uc, double duration)
        {
            FadeIn(uc, duration, 0);
        }

        /// <summary>
        /// Starts from the current opacity and does nothing at 1.0 or above; times are in
        /// milliseconds, and a beginTime of 0 or less starts at once. FillBehavior.Stop drops the
        /// animated value at the end, and this method leaves the local Opacity unchanged.
        /// </summary>
        public static void FadeIn(UserControl uc, double duration, double beginTime)
        {
            if (uc.Opacity < 1.0)
            {
                DoubleAnimation fadeIn = new DoubleAnimation();
                fadeIn.From = uc.Opacity;
                fadeIn.To = 1.0;
                fadeIn.FillBehavior = FillBehavior.Stop;
                fadeIn.Duration = TimeSpan.FromMilliseconds(duration);
                if (beginTime > 0)
                {
                    fadeIn.BeginTime = TimeSpan.FromMilliseconds(beginTime);
                }

                uc.BeginAnimation(UserControl.OpacityProperty, fadeIn);
            }
        }

        public static void FadeOut(UserControl uc, double duration)
        {
            if (uc.Opacity > 0.0)
            {
                DoubleAnimation fadeOut = new DoubleAnimation();
                fadeOut.From = uc.Opacity;
                fadeOut.To = 0;
                fadeOut.FillBehavior = FillBehavior.Stop;
                fadeOut.Duration = TimeSpan.FromMilliseconds(duration);
                uc.BeginAnimation(UserControl.OpacityProperty, fadeOut);
            }
        }

        /// <summary>
        /// Scales the image from 1.0 to 1.2 over five seconds about a point one fifth in from its
        /// top-left corner.
        /// </summary>
        private static void ZoomImage(Image image)
        {
            Storyboard storyboardH = new Storyboard();
            Storyboard storyboardV = new Storyboard();
            ScaleTransform t = new ScaleTransform(1, 1);
            image.RenderTransformOrigin = new Point(0.2, 0.2);
            image.RenderTransform = t;
            double oldvalue = 1.0;
            double newvalue = 1.2;
            DoubleAnimation a = new DoubleAnimation();
            a.Duration = TimeSpan.FromSeconds(5);
            a.From = oldvalue;
            a.To = newvalue;
            // One animation is shared by both storyboards, and its target is switched between the
            // two Begin calls so the first storyboard drives ScaleX and the second drives ScaleY.
            storyboardH.Children.Add(a);
            storyboardV.Children.Add(a);
            Storyboard.SetTargetProperty(a, new PropertyPath("RenderTransform.ScaleX"));
            Storyboard.SetTarget(a, image);
            storyboardH.Begin();
            Storyboard.SetTargetProperty(a, new PropertyPath("RenderTransform.ScaleY"));
            Storyboard.SetTarget(a, image);
            storyboardV.Begin();
        }
    }
}
