/*
 * Contract for one animation kind: it reports its type and runs over the given controls, returning
 * the duration it actually took.
 */
using System.Collections;
using System.Windows.Controls;
using IxriTo.Enums;

namespace CalraRa.Animations
{
    public interface AnimationInterface
    {
        AnimationType getAnimationType();

        void Execute(double duration, double speedRatio, UserControl frontUserControl, ArrayList allControls, out double realDuration);

    }
}
