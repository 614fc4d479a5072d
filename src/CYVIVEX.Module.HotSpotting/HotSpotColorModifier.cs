/*
 * Replaces one RGB color in a hotspot thumbnail with another and stores the result back as PNG
 * bytes. Modify decodes the thumbnail, and ApplyColorChange copies its pixels into a byte buffer.
 * Every pixel whose red, green and blue each lie within TOLERANCE of ColorToReplace is swapped,
 * and the buffer is written into a new bitmap, which Modify then re-encodes. Alpha is never
 * compared or changed, so each pixel keeps its transparency.
 */
using System;
using System.Linq;
using System.IO;
using CYVIVEX.WinX.HotSpotting.Common;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;


namespace CYVIVEX.Module.HotSpotting
{
    /// <summary>
    /// Simple Modifier which replaces a single color.
    /// </summary>
    public class HotSpotColorModifier : IHotSpotModifier
    {
        #region Constructors

        /// <summary>
        /// Both arguments are packed ARGB integers; only their R, G and B parts are used later.
        /// </summary>
        public HotSpotColorModifier(int colorToReplaceARGB, int substituteARGB)
        {
            this.ColorToReplace = Color.FromArgb(colorToReplaceARGB);
            this.Substitute = Color.FromArgb(substituteARGB);
        }

        #endregion Constructors

        #region Private Static Fields

        /// <summary>
        /// Allowed distance per channel, inclusive: with ColorToReplace (200, 0, 0), a pixel (220,
        /// 10, 0) is replaced, while (221, 0, 0) is not.
        /// </summary>
        private const float TOLERANCE = 20f;

        #endregion Private Static Fields

        #region Protected Properties

        protected Color ColorToReplace { get; private set; }

        protected Color Substitute { get; private set; }

        #endregion Protected Properties

        #region Public Methods

        public bool IsResponsible(IHotSpot hotspot)
        {
            // A hotspot without thumbnail bytes has nothing to recolor.
            return hotspot != null && hotspot.Thumbnail != null;
        }

        public void Modify(IHotSpot hotspot)
        {
            if (IsResponsible(hotspot))
            {
                Bitmap originalImageAsBitmap = null;
                Bitmap modifiedImageAsBitmap = null;
                using (MemoryStream memoryStream = new MemoryStream(hotspot.Thumbnail))
                {
                    originalImageAsBitmap = new Bitmap(memoryStream);
                    modifiedImageAsBitmap = ApplyColorChange(originalImageAsBitmap);
                }
                // The thumbnail is always written back as PNG, whatever format the original bytes
                // had, and both bitmaps are disposed once the new bytes are stored.
                using (originalImageAsBitmap)
                using (modifiedImageAsBitmap)
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    modifiedImageAsBitmap.Save(memoryStream, ImageFormat.Png);
                    hotspot.Thumbnail = memoryStream.ToArray();
                }
            }
        }

        #endregion Public Methods

        #region Private Methods

        private Bitmap ApplyColorChange(Bitmap original)
        {
            int bytesPerPixel = 4;

            // Locking as Format32bppArgb makes GDI+ hand out the pixels as four bytes each in
            // blue, green, red, alpha order, whatever the source format was; the loop below
            // depends on that layout.
            BitmapData originalBitmapData = original.LockBits(new Rectangle(0, 0, original.Width, original.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            byte[] pixelBuffer = new byte[originalBitmapData.Stride * originalBitmapData.Height];
            Marshal.Copy(originalBitmapData.Scan0, pixelBuffer, 0, pixelBuffer.Length);

            //unlocking BitmapData
            original.UnlockBits(originalBitmapData);

            float blue = 0,
                  green = 0,
                  red = 0;

            //iterate pixelBuffer
            for (int k = 0; k + bytesPerPixel <= pixelBuffer.Length; k += bytesPerPixel)
            {
                // Offsets k, k+1 and k+2 hold blue, green and red; k+3 is alpha and keeps the
                // value that was read.
                blue = pixelBuffer[k];
                green = pixelBuffer[k + 1];
                red = pixelBuffer[k + 2];
                if (IsColorToReplace(red, green, blue))
                {
                    red = this.Substitute.R;
                    green = this.Substitute.G;
                    blue = this.Substitute.B;
                }
                pixelBuffer[k] = (byte)blue;
                pixelBuffer[k + 1] = (byte)green;
                pixelBuffer[k + 2] = (byte)red;
            }

            //make a bitmap
            Bitmap resultImage = new Bitmap(original.Width, original.Height);
            // The new bitmap has the same size, and 32-bit rows carry no padding, so the whole
            // buffer fills its locked area byte for byte.
            BitmapData resultBitmapData = resultImage.LockBits(new Rectangle(0, 0, resultImage.Width, resultImage.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(pixelBuffer, 0, resultBitmapData.Scan0, pixelBuffer.Length);

            resultImage.UnlockBits(resultBitmapData);

            return resultImage;
        }

        private bool IsColorToReplace(float red, float green, float blue)
        {
            // Each channel is tested separately, so a pixel matches only when all three
            // differences stay within TOLERANCE.
            if (Math.Abs(red - ColorToReplace.R) > TOLERANCE)
                return false;
            if (Math.Abs(green - ColorToReplace.G) > TOLERANCE)
                return false;
            if (Math.Abs(blue - ColorToReplace.B) > TOLERANCE)
                return false;
            return true;
        }

        #endregion Private Methods
    }
}
