using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace Automation.Interface
{
    /// <summary>
    /// Scales the uploaded title image and turns it into the bytes the CustomImage setting keeps.
    /// </summary>
    public class Picture
    {
        /// <summary>
        /// Returns a copy of the image scaled to the given height, keeping its proportions.
        /// </summary>
        public Image CreateImage(Image image, int height)
        {
            int width = (int)((long)image.Width * height / image.Height);
            var result = new Bitmap(width < 1 ? 1 : width, height);
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(image, 0, 0, result.Width, result.Height);
            }
            return result;
        }

        public byte[] ImageToBytes(Image image)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
