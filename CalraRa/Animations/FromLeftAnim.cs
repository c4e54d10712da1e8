/*
 * Slides the front control in from the left. It is placed one width to the left on its Canvas,
 * raised above the others, and Canvas.Left is animated to 0. When the slide ends, the handler pins
 * Left at 0 and hides every other control in the list.
 */
using IxriTo.Enums;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CalraRa.Animations
{
    class FromLeftAnim : AnimationInterface
    {
        UserControl frontUserControl;
        ArrayList allControls;

        public void Execute(double duration, double speedRatio, UserControl frontUserControl, ArrayList allControls, out double realDuration)
        {
            this.frontUserControl = frontUserControl;
            this.allControls = allControls;

            // ActualWidth is 0 before the control has been laid out; in that case the start offset
            // is 0 and no slide is visible.
            Canvas.SetLeft(frontUserControl, -1.0 * frontUserControl.ActualWidth);

            frontUserControl.Opacity = 1.0;
            frontUserControl.Visibility = Visibility.Visible;

            AnimationUtils.BringToFront(frontUserControl, allControls);

            DoubleAnimation animation = new DoubleAnimation();
            animation.From = -1.0 * frontUserControl.ActualWidth;
            animation.To = 0;
            animation.Duration = TimeSpan.FromMilliseconds(duration);
            animation.SpeedRatio = speedRatio;
            // FillBehavior.Stop returns Left to the negative start offset after the run, which is
            // why the handler sets it to 0.
            animation.FillBehavior = FillBehavior.Stop;
            animation.Completed += animationCompleted;
            frontUserControl.BeginAnimation(Canvas.LeftProperty, animation);

            // For example, 1000 ms at speedRatio 2 gives 500 ms.
            realDuration = duration / speedRatio;
        }

        public AnimationType getAnimationType()
        {
            return AnimationType.FROM_LEFT;
        }

        private void animationCompleted(object sender, EventArgs e)
        {
            try
            {
                if (frontUserControl != null)
                {
                    Canvas.SetLeft(frontUserControl, 0);
                    AnimationUtils.HideExcept(frontUserControl, allControls);
                }
            }
            catch (Exception) { }
        }
    }
}
