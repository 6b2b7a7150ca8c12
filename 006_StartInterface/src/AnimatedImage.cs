using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace StartInterface
{
    /// <summary>
    /// An Image that plays the animated GIF named by UriSource, frame by frame, forever.
    /// Each frame is drawn whole, so GIFs whose frames are full-size pictures play right.
    /// </summary>
    public class AnimatedImage : Image
    {
        public static readonly DependencyProperty UriSourceProperty = DependencyProperty.Register(
            nameof(UriSource), typeof(Uri), typeof(AnimatedImage), new PropertyMetadata(null, OnUriSourceChanged));

        public Uri UriSource
        {
            get { return (Uri)GetValue(UriSourceProperty); }
            set { SetValue(UriSourceProperty, value); }
        }

        private static void OnUriSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var image = (AnimatedImage)d;
            var uri = (Uri)e.NewValue;
            image.BeginAnimation(SourceProperty, null);
            image.Source = null;
            if (uri == null)
            {
                return;
            }

            var decoder = new GifBitmapDecoder(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            var animation = new ObjectAnimationUsingKeyFrames { RepeatBehavior = RepeatBehavior.Forever };
            var time = TimeSpan.Zero;
            foreach (var frame in decoder.Frames)
            {
                animation.KeyFrames.Add(new DiscreteObjectKeyFrame(frame, KeyTime.FromTimeSpan(time)));
                time += FrameDelay(frame);
            }
            animation.Duration = time;
            image.Source = decoder.Frames[0];
            image.BeginAnimation(SourceProperty, animation);
        }

        // The GIF delay is in hundredths of a second; a missing or zero delay plays at 10 frames a second.
        private static TimeSpan FrameDelay(BitmapFrame frame)
        {
            var metadata = frame.Metadata as BitmapMetadata;
            var delay = metadata != null && metadata.ContainsQuery("/grctlext/Delay") ? metadata.GetQuery("/grctlext/Delay") as ushort? : null;
            return TimeSpan.FromMilliseconds(delay > 0 ? delay.Value * 10 : 100);
        }
    }
}
