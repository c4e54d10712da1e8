/*
 * Slides the front control up from below. It is placed one height down on its Canvas, raised above
 * the others, and Canvas.Top is animated to 0. When the slide ends, the handler pins Top at 0 and
 * hides every other control in the list.
 */
using IxriTo.Enums;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CalraRa.Animations
{
    class FromBottomAnim : AnimationInterface
    {
        UserControl frontUserControl;
        ArrayList allControls;

        public void Execute(double duration, double speedRatio, UserControl frontUserControl, ArrayList allControls, out double realDuration)
        {
            this.frontUserControl = frontUserControl;
            this.allControls = allControls;

            // ActualHeight is 0 before the control has been laid out; in that case the start
            // offset is 0 and no slide is visible.
            Canvas.SetTop(frontUserControl, frontUserControl.ActualHeight);

            frontUserControl.Opacity = 1.0;
            frontUserControl.Visibility = Visibility.Visible;

            AnimationUtils.BringToFront(frontUserControl, allControls);

            DoubleAnimation animation = new DoubleAnimation();
            animation.From = frontUserControl.ActualHeight;
            animation.To = 0;
            animation.Duration = TimeSpan.FromMilliseconds(duration);
            animation.SpeedRatio = speedRatio;
            // FillBehavior.Stop returns Top to the start offset after the run, which is why the
            // handler sets it to 0.
            animation.FillBehavior = FillBehavior.Stop;
            animation.Completed += animationCompleted;
            frontUserControl.BeginAnimation(Canvas.TopProperty, animation);

            // For example, 600 ms at speedRatio 1.5 gives 400 ms.
            realDuration = duration / speedRatio;
        }

        private void animationCompleted(object sender, EventArgs e)
        {
            try
            {
                if (frontUserControl != null)
                {
                    Canvas.SetTop(frontUserControl, 0.0);
                    AnimationUtils.HideExcept(frontUserControl, allControls);
                }
            }
            catch (Exception) { }
        }

        public AnimationType getAnimationType()
        {
            return AnimationType.FROM_BOTTOM;
        }
    }
}
