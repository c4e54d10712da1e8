/*
 * Switches to the front control at once with no animation. It is made fully visible and raised
 * above the others, and every other control in the list is then hidden; realDuration is 0.
 */
using IxriTo.Enums;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace CalraRa.Animations
{
    class EmptyAnim : AnimationInterface
    {
        public void Execute(double duration, double speedRatio, UserControl frontUserControl, ArrayList allControls, out double realDuration)
        {
            realDuration = 0;
            frontUserControl.Opacity = 1.0;
            frontUserControl.Visibility = Visibility.Visible;

            AnimationUtils.BringToFront(frontUserControl, allControls);
            AnimationUtils.HideExcept(frontUserControl, allControls);
        }

        public AnimationType getAnimationType()
        {
            return AnimationType.NO_ANIMATION;
        }
    }
}
