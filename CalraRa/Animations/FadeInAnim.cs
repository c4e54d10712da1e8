/*
 * Fades the front control in from transparent above the others, which stay in place until the fade
 * ends and are then hidden. The controls are kept in fields so the Completed handler can finish
 * the transition.
 */
using IxriTo.Enums;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CalraRa.Animations
{
    class FadeInAnim : AnimationInterface
    {
        UserControl frontUserControl;
        ArrayList allControls;

        public void Execute(double duration, double speedRatio, UserControl frontUserControl, ArrayList allControls, out double realDuration)
        {
            this.frontUserControl = frontUserControl;
            this.allControls = allControls;
            frontUserControl.Opacity = 0.0;
            frontUserControl.Visibility = Visibility.Visible;

            AnimationUtils.BringToFront(frontUserControl, allControls);

            DoubleAnimation fadeIn = new DoubleAnimation();
            fadeIn.From = 0;
            fadeIn.To = 1.0;
            fadeIn.SpeedRatio = speedRatio;
            fadeIn.Duration = TimeSpan.FromMilliseconds(duration);
            fadeIn.FillBehavior = FillBehavior.Stop;
            fadeIn.Completed += animationCompleted;
            frontUserControl.BeginAnimation(UserControl.OpacityProperty, fadeIn);

            // The real run time is the duration divided by speedRatio.
            realDuration = duration / speedRatio;
        }

        public AnimationType getAnimationType()
        {
            return AnimationType.FADE_IN;
        }

        /// <summary>
        /// FillBehavior.Stop would drop opacity back to the 0 set in Execute, so the handler sets
        /// 1.0 before hiding the rest. It reads the fields rather than sender, so a later Execute
        /// on the same instance redirects it.
        /// </summary>
        private void animationCompleted(object sender, EventArgs e)
        {
            try
            {
                if (frontUserControl != null)
                {
                    frontUserControl.Opacity = 1.0;
                    AnimationUtils.HideExcept(frontUserControl, allControls);
                }
            }
            catch (Exception) { }
        }
    }
}
