/*
 * Shows a picture file in a WPF Image and runs slow zoom animations on it. OpenImage loads the
 * file, picks a stretch mode and may colour the background canvas. The zoom methods choose a scale
 * origin and factor through RandomD, then start two storyboards, one for ScaleX and one for
 * ScaleY. Both storyboards are kept in fields so Stop can pause and empty them later.
 */
using IxriTo.Enums;
using MibeFen.Utils;
using CalraRa.Utils;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace CalraRa.Animations
{
    public class BackImageAnimator
    {
        /// <summary>
        /// Largest allowed difference between the control's width-to-height ratio and the picture's
        /// before Fill is replaced by the fallback stretch.
        /// </summary>
        private static double MAX_FILL_RATIO = 0.7;

        private Image image;
        private Storyboard storyboardh;
        private Storyboard storyboardv;

        public BackImageAnimator(Image image)
        {
            this.image = image;
        }

        public bool IsImageInBackground()
        {
            return image.Visibility == Visibility.Visible && image.Source != null;
        }

        /// <summary>
        /// Returns false when the file does not exist or any step throws; when a step throws,
        /// changes already made, such as setting Visible, stay in place. opacity is a percentage,
        /// so 50 gives 0.5.
        /// </summary>
        public bool OpenImage(string fileName, AspectRatioType aspectRatioType, bool autoBackColor, Canvas backCanvas, double opacity, Stretch alterAspectRatioStretch = Stretch.Uniform)
        {
            if (File.Exists(fileName))
            {
                try
                {
                    image.Visibility = Visibility.Visible;
                    switch (aspectRatioType)
                    {
                        case AspectRatioType.PROPORTIONAL:
                            image.Stretch = Stretch.Uniform;
                            break;
                        case AspectRatioType.UNIFORM_TO_FILL:
                            image.Stretch = Stretch.UniformToFill;
                            break;
                        default:
                            image.Stretch = Stretch.Fill;
                            break;
                    }
                    BitmapImage bitmap = GraphicUtils.BitmapFromUri(new Uri(fileName));
                    image.Source = bitmap;
                    image.Opacity = opacity / 100.0;

                    // can be also a 450x64 image, which is too streched when horizonal, better keep Uniform...
                    ScaleTransform t = new ScaleTransform(1, 1);
                    image.RenderTransform = t;
                    // Example: a 1000x500 control has ratio 2.0 and a 400x400 picture has ratio
                    // 1.0; the difference of 1.0 exceeds 0.7, so alterAspectRatioStretch is used.
                    // If Width or Height was never set, they are NaN, the comparison is false and
                    // Fill stays.
                    if (image.Stretch == Stretch.Fill)
                    {
                        double aspectRatio = image.Width / image.Height;
                        double imageRatio = image.Source.Width / image.Source.Height;
                        if (Math.Abs(aspectRatio - imageRatio) > MAX_FILL_RATIO)
                        {
                            image.Stretch = alterAspectRatioStretch;
                        }
                    }

                    // Of the three modes, only Uniform can leave uncovered bands, so only then is
                    // the canvas background set from the colour that GraphUtils returns for pixel
                    // 0,0.
                    if (autoBackColor && image.Stretch == Stretch.Uniform)
                    {
                        backCanvas.Background = GraphicUtils.BrushFromColor(GraphUtils.GetPixelColor(bitmap, 0, 0));
                    }

                    return true;
                }
                catch (Exception) { }
            }
            return false;
        }

        /// <summary>
        /// RANDOM chooses the direction by comparing RandomD(0.0, 1.0) with 0.5. Any other type
        /// starts no animation.
        /// </summary>
        public void RunAnimation(ImageAnimationType animationType)
        {
            switch (animationType)
            {
                case ImageAnimationType.RANDOM:
                    ZoomInOrOut();
                    break;
                case ImageAnimationType.ZOOM_OUT:
                    ZoomOut();
                    break;
                case ImageAnimationType.ZOOM_IN:
                    ZoomIn();
                    break;
            }
        }

        private void ZoomInOrOut()
        {
            ZoomInOut(RandomReal.Instance.RandomD(0.0, 1.0) < 0.5);
        }

        public void ZoomOut()
        {
            ZoomInOut(false);
        }

        public void ZoomIn()
        {
            ZoomInOut(true);
        }

        /// <summary>
        /// The origin is a fraction of the image size. With UniformToFill, pX is 0, so the zoom is
        /// anchored at the left edge. The factor uses bounds 1.2 and 1.3, and the run lasts 15
        /// seconds.
        /// </summary>
        private void ZoomInOut(bool zoomIn)
        {
            double pX = RandomReal.Instance.RandomD(0.2, 0.8);
            if (image.Stretch == Stretch.UniformToFill)
            {
                pX = 0;
            }

            double pY = RandomReal.Instance.RandomD(0.2, 0.8);
            double zoom = RandomReal.Instance.RandomD(1.2, 1.3);
            Duration duration = TimeSpan.FromSeconds(15);

            ZoomImage(zoomIn, pX, pY, zoom, duration);
        }
        
        /// <summary>
        /// Always zooms in, like ZoomIn, but keeps the origin nearer the middle, with pX bounds 0.4
        /// to 0.6 and pY bounds 0.3 to 0.5.
        /// </summary>
        public void ZoomInToAlmostCenter()
        {
            bool zoomIn = true;
            double pX = RandomReal.Instance.RandomD(0.4, 0.6);
            if (image.Stretch == Stretch.UniformToFill)
            {
                pX = 0;
            }

            double pY = RandomReal.Instance.RandomD(0.3, 0.5);
            double zoom = RandomReal.Instance.RandomD(1.2, 1.3);
            Duration duration = TimeSpan.FromSeconds(15);

            ZoomImage(zoomIn, pX, pY, zoom, duration);
        }

        /// <summary>
        /// A lighter variant of RunAnimation: the origin bounds are 0.1 to 0.9, the factor is 1.07
        /// to 1.15, the run lasts 10 seconds, and UniformToFill gets no special case.
        /// </summary>
        public void RunAnimationImage(ImageAnimationType animationType)
        {
            switch (animationType)
            {
                case ImageAnimationType.RANDOM:
                    ZoomImage(RandomReal.Instance.RandomD(0.0, 1.0) < 0.5);
                    break;
                case ImageAnimationType.ZOOM_OUT:
                    ZoomImage(false);
                    break;
                case ImageAnimationType.ZOOM_IN:
                    ZoomImage(true);
                    break;
            }
        }

        private void ZoomImage(bool zoomIn)
        {
            double pX = RandomReal.Instance.RandomD(0.1, 0.9);
            double pY = RandomReal.Instance.RandomD(0.1, 0.9);
            double zoom = RandomReal.Instance.RandomD(1.07, 1.15);
            Duration duration = TimeSpan.FromSeconds(10);

            ZoomImage(zoomIn, pX, pY, zoom, duration);
        }

        /// <summary>
        /// Each call replaces both storyboard fields and installs a new ScaleTransform at 1.0, so
        /// Stop only reaches the storyboards from the latest call.
        /// </summary>
        private void ZoomImage(bool zoomIn, double pX, double pY, double zoom, Duration duration)
        {
            storyboardh = new Storyboard();
            storyboardv = new Storyboard();
            ScaleTransform t = new ScaleTransform(1, 1);
            image.RenderTransformOrigin = new Point(pX, pY);
            image.RenderTransform = t;
            Random random = new Random();
            random.NextDouble();
            DoubleAnimation animation = new DoubleAnimation();
            animation.Duration = duration;
            // Zooming in goes from 1.0 to zoom and, because of AutoReverse, back again, so one run
            // takes twice the duration. For example, 15 s gives 30 s in total. Zooming out starts
            // at zoom and shrinks to 1.0 once.
            if (zoomIn)
            {
                animation.From = 1.0;
                animation.To = zoom;
            }
            else
            {
                animation.From = zoom;
                animation.To = 1.0;
            }
            storyboardh.Children.Add(animation);
            storyboardv.Children.Add(animation);
            if (zoomIn)
            {
                storyboardh.AutoReverse = true;
                storyboardv.AutoReverse = true;
            }
            // The target property is set just before each Begin, so the shared animation drives
            // ScaleX through storyboardh and ScaleY through storyboardv.
            Storyboard.SetTargetProperty(animation, new PropertyPath("RenderTransform.ScaleX"));
            Storyboard.SetTarget(animation, image);
            storyboardh.Begin();
            Storyboard.SetTargetProperty(animation, new PropertyPath("RenderTransform.ScaleY"));
            Storyboard.SetTarget(animation, image);
            storyboardv.Begin();
        }

        /// <summary>
        /// Storyboards that do not exist yet are skipped, and any exception is ignored.
        /// </summary>
        public void Stop()
        {
            try
            {
                if (storyboardh != null)
                {
                    storyboardh.Pause();
                    storyboardh.Children.Clear();
                }
                if (storyboardv != null)
                {
                    storyboardv.Pause();
                    storyboardv.Children.Clear();
                }
            }
            catch (Exception) { }
        }

        public void WasHidden()
        {
            if (image != null)
            {
                image.Visibility = Visibility.Hidden;
            }
        }
    }
}
