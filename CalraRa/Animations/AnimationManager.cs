/*
 * Runs the animation that a region is configured for on a given control. The single-argument
 * ExecuteAnimation reads the region's type from ConfigManager and turns RANDOM into a drawn value.
 * It then hands off to the typed overload, which scans the registered animations and calls Execute
 * on each one whose type matches. Each call gets a 2500 ms duration, a 2.5 speed ratio and the
 * shared control list, and exceptions are logged rather than thrown.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Controls;
using MibeFen.Config;
using MibeFen.Logging;
using IxriTo.Enums;

namespace CalraRa.Animations
{
    class AnimationManager
    {
        /// <summary>
        /// Written only through Execute's out parameter, so it keeps its previous value when no
        /// registered animation matches the requested type.
        /// </summary>
        private double lastRealDuration;
        ArrayList controls;
        private int region;
        ArrayList animations = new ArrayList();

        private AnimationType defAnimation = AnimationType.FADE_IN_OUT;
        private double animDurationMSec = 2500;
        private double animSpeedRatio = 2.5;

        /// <summary>
        /// Every instance whose type matches is executed, so if two report the same type, both run
        /// and the later one sets LastRealDuration.
        /// </summary>
        public AnimationManager(ArrayList controls, int region)
        {
            this.controls = controls;
            this.region = region;

            animations.Add(new EmptyAnim());
            animations.Add(new FadeInOutAnim());
            animations.Add(new FadeInOutWaitAnim());
            animations.Add(new FromLeftAnim());
            animations.Add(new FromRightAnim());
            animations.Add(new FromTopAnim());
            animations.Add(new FromBottomAnim());
            animations.Add(new FadeInAnim());
        }

        public double LastRealDuration
        {
            get
            {
                return lastRealDuration;
            }
        }

        public void ExecuteAnimation(UserControl uc)
        {
            defAnimation = ConfigManager.Instance.GetRegionData(region).AnimationType;

            AnimationType type = defAnimation;

            // For example, if the largest enum value is 7, Next(2, 8) yields one of 2 through 7.
            if (defAnimation == AnimationType.RANDOM)
            {
                // Next excludes its upper bound, so the draw covers 2 up to the largest enum value.
                type = (AnimationType)new Random().Next(2, Enum.GetValues(typeof(AnimationType)).Cast<int>().Max() + 1);  //Random by array spec values
            }

            ExecuteAnimation(uc, type);
        }

        public void ExecuteAnimation(UserControl uc, AnimationType animationType)
        {
            try
            {
                foreach (AnimationInterface animation in animations)
                {

                    if (animation.getAnimationType() == animationType)
                    {
                        animDurationMSec = 2500;
                        animation.Execute(animDurationMSec, animSpeedRatio, uc, controls, out lastRealDuration);
                    }
                }
            }

            catch (Exception ex)
            {
                LogWriter.Instance.ExceptionLog("ExecuteAnimation", ex);
            }
        }

    }
}
