/*
 * Converts a System.Drawing image into a WPF BitmapImage by encoding it as BMP in memory and
 * decoding those bytes.
 */
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;
using dotImage = System.Drawing.Image;

namespace Norvatec.FlowGate500.Domain.Frontend.DocumentPreViewer.DocumentUtilities
{
    public static class ImageConverter
    {
        public static BitmapImage FromDrawingImage(dotImage img)
        {
            using (var memory = new MemoryStream()) {
                img.Save(memory, ImageFormat.Bmp);
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // A separate copy of the bytes is used because the using block disposes the first
                // stream on return.
                bitmapImage.StreamSource = new MemoryStream(memory.ToArray());
                bitmapImage.EndInit();
                return bitmapImage;
            }
        }
    }
}
