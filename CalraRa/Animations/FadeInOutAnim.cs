/*
 * Cross-fades between two controls in a single pass over the list. The front control fades in from
 * 0, while the first other control that is visible with opacity above 0 fades out. Every remaining
 * control is hidden at once. Both fades share duration and speedRatio, so they start and end
 * together, and their Completed handlers set the final states from the controls stored in fields.
 */
using IxriTo.Enums;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CalraRa.Animations
{
    class FadeInOutAnim : AnimationInterface
    {
        UserControl frontUserControl;
        ArrayList allControls;
        UserControl outUserControl;

        public void Execute(double duration, double speedRatio, UserControl frontUserControl, ArrayList allControls, out double realDuration)
        {
            this.frontUserControl = frontUserControl;
            this.allControls = allControls;
            // Reset so the first qualifying control in this pass becomes the one faded out; later
            // visible controls fall to the else branch and are hidden at once.
            outUserControl = null;

            foreach (UserControl control in allControls)
            {
                if (control == frontUserControl)
                {
                    FadeIn(control, duration, speedRatio, 0);
                }
                else if (control.Visibility == Visibility.Visible && control.Opacity > 0.0 && outUserControl == null)
                {
                    outUserControl = control;
                    FadeOut(control, duration, speedRatio);
                }
                else
                {
                    control.Visibility = Visibility.Hidden;
                }
            }

            // The two fades run in parallel, so the total equals one fade; for example, 800 ms at
            // speedRatio 0.5 gives 1600 ms.
            realDuration = duration / speedRatio;
        }

        public AnimationType getAnimationType()
        {
            return AnimationType.FADE_IN_OUT;
        }

        /// <summary>
        /// Opacity is set to 0 first so the animation always starts from transparent. beginTime is
        /// in milliseconds, and 0 or less starts at once.
        /// </summary>
        private void FadeIn(UserControl uc, double duration, double speedRatio, double beginTime)
        {
            uc.Opacity = 0.0;
            uc.Visibility = Visibility.Visible;

            DoubleAnimation fadeIn = new DoubleAnimation();
            fadeIn.From = uc.Opacity;
            fadeIn.To = 1.0;
            uc.Visibility = Visibility.Visible;
            fadeIn.FillBehavior = FillBehavior.Stop;
            fadeIn.Duration = TimeSpan.FromMilliseconds(duration);
            fadeIn.SpeedRatio = speedRatio;
            if (beginTime > 0.0)
            {
                fadeIn.BeginTime = TimeSpan.FromMilliseconds(beginTime);
            }
            fadeIn.Completed += animationInCompleted;

            uc.BeginAnimation(UserControl.OpacityProperty, fadeIn);
        }

        private void FadeOut(UserControl uc, double duration, double speedRatio)
        {
            // Controls that are already transparent or not visible are hidden directly, without an
            // animation or its Completed handler.
            if (uc.Opacity > 0.0 && uc.Visibility == Visibility.Visible)
            {
                DoubleAnimation fadeOut = new DoubleAnimation();

                fadeOut.From = uc.Opacity;
                fadeOut.To = 0;
                fadeOut.FillBehavior = FillBehavior.Stop;
                fadeOut.Duration = TimeSpan.FromMilliseconds(duration);
                fadeOut.SpeedRatio = speedRatio;
                fadeOut.Completed += animationOutCompleted;

                uc.BeginAnimation(UserControl.OpacityProperty, fadeOut);

            }
            else
            {
                uc.Opacity = 0;
                uc.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Needed because FillBehavior.Stop returns Opacity to the 0 set in FadeIn when the
        /// animation ends.
        /// </summary>
        private void animationInCompleted(object sender, EventArgs e)
        {
            try
            {
                if (frontUserControl != null)
                {
                    frontUserControl.Opacity = 1.0;
                    frontUserControl.Visibility = Visibility.Visible;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Only Visibility changes here; after Stop, the control's opacity returns to its value
        /// before the fade, but it stays hidden.
        /// </summary>
        private void animationOutCompleted(object sender, EventArgs e)
        {
            try
            {
                if (outUserControl != null)
                {
                    outUserControl.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception) { }
        }
    }
}
