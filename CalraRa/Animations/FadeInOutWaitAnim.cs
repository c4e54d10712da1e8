/*
 * A cross-fade in which the incoming control waits. The first other visible control with opacity
 * above 0 starts fading out at once. The front control is made visible at opacity 0 and begins
 * fading in only after a delay. All other controls are hidden at once. Completed handlers set the
 * final states from the controls kept in fields, so a later Execute on the same instance redirects
 * them.
 */
using IxriTo.Enums;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CalraRa.Animations
{
    class FadeInOutWaitAnim : AnimationInterface
    {
        UserControl frontUserControl;
        ArrayList allControls;
        UserControl outUserControl;

        public void Execute(double duration, double speedRatio, UserControl frontUserControl, ArrayList allControls, out double realDuration)
        {
            this.frontUserControl = frontUserControl;
            this.allControls = allControls;
            outUserControl = null;

            foreach (UserControl control in allControls)
            {
                if (control == frontUserControl)
                {
                    // The begin time is duration minus 500 ms, so a duration of 500 ms or less
                    // starts at once. speedRatio does not shorten the begin time.
                    FadeIn(control, duration, speedRatio, duration - 500); // fade after fade out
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

            // The delay plus the fade-in time, with the delay counted only when positive. Example:
            // duration 2000 at speedRatio 2 gives 1500 + 1000 = 2500 ms, and duration 400 at
            // speedRatio 2 gives 0 + 200 = 200 ms.
            realDuration = Math.Max(duration - 500, 0) + duration / speedRatio;
        }

        public AnimationType getAnimationType()
        {
            return AnimationType.FADE_IN_OUT_WAIT;
        }

        /// <summary>
        /// Opacity is set to 0 and the control is made Visible before the delay, so during the wait
        /// it shows its local value of 0 and stays invisible until the fade starts.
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

        /// <summary>
        /// Starts at once with no delay; controls that are already transparent or not visible are
        /// just hidden.
        /// </summary>
        private void FadeOut(UserControl uc, double duration, double speedRatio)
        {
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
        /// Restores full opacity, since FillBehavior.Stop drops the animated value and would leave
        /// the 0 set in FadeIn.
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
        /// Hides the outgoing control; its opacity goes back to the value it had before the fade.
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
