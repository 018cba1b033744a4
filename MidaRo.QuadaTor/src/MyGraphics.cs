/*
 * Static helpers for two kinds of image. XNA Texture2D pixels are read with GetData into row-major
 * Color arrays, changed in memory and written with SetData, either to a new texture or back to the
 * same one. System.Drawing images are cropped or resized through GDI+ Graphics. The drawing
 * helpers render lines and rectangle outlines inside an open SpriteBatch by stretching and
 * rotating one shared white 1x1 texture, tinted with the requested color. Every texture method
 * needs a live GraphicsDevice, taken from the source texture or the SpriteBatch.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using NLog;

using Color = Microsoft.Xna.Framework.Color;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace MidaRo.QuadaTor
{
    static public class MyGraphics
    {
        // Static instantiation of the logger for this class, as described on the NLog page
        private static Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Used as a prefix on warning messages so the log shows which class emitted them.
        /// </summary>
        public static string CLASS_NAME = typeof(MyGraphics).ToString();

        // Shared one-pixel white texture, tinted at draw time.
        private static Texture2D mWhitePixel;

        /// <summary>
        /// Builds the shared pixel lazily and rebuilds it when it is missing, disposed or bound to
        /// a different device than the caller's, since a texture belongs to the device that created
        /// it.
        /// </summary>
        private static Texture2D GetWhitePixel(GraphicsDevice aDevice)
        {
            if (mWhitePixel == null || mWhitePixel.IsDisposed || mWhitePixel.GraphicsDevice != aDevice)
            {
                mWhitePixel = new Texture2D(aDevice, 1, 1);
                mWhitePixel.SetData(new[] { Color.White });
            }
            return mWhitePixel;
        }

        /// <summary>
        /// Reads the whole texture into a new array of Width*Height colors, row by row from the
        /// top-left; the return value is always true.
        /// </summary>
        static public bool GetPixels(Texture2D image, out Color[] aPixels, out int aWidth, out int aHeight)
        {
            aWidth = image.Width;
            aHeight = image.Height;

            Rectangle r = new Rectangle(0, 0, image.Width, image.Height);
            aPixels = new Color[r.Width * r.Height];
            image.GetData(0, r, aPixels, 0, aPixels.Length);

            return true;
        }

        // takes color and gets the RGB to build original color
        static public void GetRgb(System.Drawing.Color aPixel,
                                out byte aRed, out byte aGreen, out byte aBlue, out byte aAlpha)
        {
            aRed = aPixel.R;
            aGreen = aPixel.G;
            aBlue = aPixel.B;
            aAlpha = aPixel.A;
        }


        static public Texture2D CopyTexture2D(Texture2D image)
        {
            Texture2D ret;
            // This overload alone returns null for a null source instead of reading from it.
            if (image == null) { return null; }

            Rectangle source = new Rectangle(0, 0, image.Width, image.Height);
            ret = new Texture2D(image.GraphicsDevice, source.Width, source.Height);
            Color[] pixels = new Color[ret.Width * ret.Height];
            image.GetData(0, source, pixels, 0, pixels.Length);
            ret.SetData(pixels);
            return ret;
        }

        /// <summary>
        /// Copies only the source rectangle into a new texture of that rectangle's size, on the
        /// source texture's device.
        /// </summary>
        static public Texture2D CopyTexture2D(Texture2D image, Rectangle source)
        {
            Texture2D ret = new Texture2D(image.GraphicsDevice, source.Width, source.Height);
            Color[] pixels = new Color[ret.Width * ret.Height];
            image.GetData(0, source, pixels, 0, pixels.Length);
            ret.SetData(pixels);
            return ret;
        }

        static public Texture2D CopyTexture2D(Texture2D image, Rectangle source,
                                        List<Color> aFromColor, List<Color> aToColor)
        {
            int j;
            Texture2D ret = new Texture2D(image.GraphicsDevice, source.Width, source.Height);
            Color[] pixels = new Color[ret.Width * ret.Height];
            image.GetData(0, source, pixels, 0, pixels.Length);

            // Each pixel is compared against aFromColor in order, and the first exact match picks
            // the replacement at the same index in aToColor. For example, with from [Red, Blue]
            // and to [Green], red pixels become green, while blue pixels match at index 1, find no
            // replacement and stay blue; unmatched pixels are copied unchanged.
            for (int i = 0; i < pixels.Length; i++)
            {
                Color pColor = pixels[i];
                for (j = 0; j < aFromColor.Count; j++)
                {
                    if (pColor == aFromColor[j])
                    {
                        if (j < aToColor.Count)
                            pixels[i] = aToColor[j];
                        break;
                    }
                }
            }

            ret.SetData(pixels);
            return ret;
        }


        /// <summary>
        /// Enlarges the source region by an integer factor using nearest-neighbor copying, so each
        /// source pixel becomes an aMult by aMult block.
        /// </summary>
        static public Texture2D CopyTexture2D(Texture2D image, Rectangle source, int aMult)
        {
            int i, j, x, y;
            Texture2D ret = new Texture2D(image.GraphicsDevice, source.Width * aMult, source.Height * aMult);
            Color[] pixels = new Color[source.Width * source.Height];
            Color[] pixelsNew = new Color[ret.Width * ret.Height];
            image.GetData(0, source, pixels, 0, pixels.Length);

            for (j = 0; j < source.Height; j++)
            {
                for (i = 0; i < source.Width; i++)
                {
                    for (x = 0; x < aMult; x++)
                    {
                        for (y = 0; y < aMult; y++)
                        {
                            // The destination index is row (j*aMult+y) times the new width plus
                            // column (i*aMult+x); for a 2x2 source with aMult 3 the new width is
                            // 6, and source pixel (1,0) fills columns 3 to 5 of rows 0 to 2,
                            // starting at index 3.
                            pixelsNew[((j * aMult + y) * ret.Width + (i * aMult + x))] = pixels[j * source.Width + i];
                        }
                    }
                }
            }

            ret.SetData(pixelsNew);
            return ret;
        }


        /// <summary>
        /// Copies the image into a Bitmap first so that Clone can cut the area out while keeping
        /// the same pixel format.
        /// </summary>
        static public System.Drawing.Image cropImage(System.Drawing.Image img, System.Drawing.Rectangle cropArea)
        {
            Bitmap bmpImage = new Bitmap(img);
            return bmpImage.Clone(cropArea, bmpImage.PixelFormat);
        }


        static public Image resizeImage(Image imgToResize, Size size)
        {
            int sourceWidth = imgToResize.Width;
            int sourceHeight = imgToResize.Height;

            float nPercent = 0;
            float nPercentW = 0;
            float nPercentH = 0;

            nPercentW = (size.Width / (float)sourceWidth);
            nPercentH = (size.Height / (float)sourceHeight);

            // Takes the smaller of the two ratios so the whole image fits inside size with its
            // aspect ratio kept; a 400x200 image asked to fit 100x100 gets ratios 0.25 and 0.5,
            // uses 0.25 and comes out 100x50.
            if (nPercentH < nPercentW)
            {
                nPercent = nPercentH;
            }
            else
            {
                nPercent = nPercentW;
            }

            // The int casts truncate, so the result can be a pixel short of the requested box.
            int destWidth = (int)(sourceWidth * nPercent);
            int destHeight = (int)(sourceHeight * nPercent);

            Bitmap b = new Bitmap(destWidth, destHeight);
            Graphics g = Graphics.FromImage(b);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
            g.Dispose();

            return b;
        }

        /// <summary>
        /// Stretches to exactly newWidth by newHeight with no regard for aspect ratio.
        /// </summary>
        static public Image simpleResize(Image srcImage, int newWidth, int newHeight)
        {
            Bitmap newImage = new Bitmap(newWidth, newHeight);
            using (Graphics gr = Graphics.FromImage(newImage))
            {
                gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                gr.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                gr.DrawImage(srcImage, new System.Drawing.Rectangle(0, 0, newWidth, newHeight));
            }

            return newImage;
        }


        static public Bitmap ResizeImage(System.Drawing.Image image, int width, int height)
        {
            var destationRectangle = new System.Drawing.Rectangle(0, 0, width, height);
            var destinationImage = new Bitmap(width, height);

            // Carries over the source DPI so the output reports the same resolution metadata.
            destinationImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = Graphics.FromImage(destinationImage))
            {
                // SourceCopy writes pixels, alpha included, straight into the destination instead
                // of blending them with the empty bitmap.
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                using (var wrapMode = new System.Drawing.Imaging.ImageAttributes())
                {
                    // Mirroring the image past its edges gives the bicubic filter real pixels to
                    // sample at the borders, so the edges are not blended toward transparency.
                    wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destationRectangle, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destinationImage;
        }


        static public Image BasicResizeImage(Image imgToResize, Size size)
        {
            // The Bitmap constructor draws the image scaled to exactly size, ignoring aspect
            // ratio.
            return new Bitmap(imgToResize, size);
        }


        /// <summary>
        /// Writes the overlay into aBottom's own pixels at the given offset and returns aBottom
        /// itself, so the caller's texture is changed rather than copied. It logs a warning and
        /// returns null when either texture is null or the overlay would run past the bottom's
        /// right or lower edge.
        /// </summary>
        static public Texture2D PlaceOntoImage(Texture2D aBottom, Texture2D aOverlay,
                                                int aXoff, int aYoff)
        {
            int i, j;

            if (aBottom == null || aOverlay == null)
            {
                logger.Warn(CLASS_NAME + ".PlaceOntoImage: Bottom or overlay is null!");
                return null;
            }

            // For a bottom 100 wide and an overlay 20 wide, an x offset of 80 fits exactly while
            // 81 is rejected.
            if ((aBottom.Width < (aOverlay.Width + aXoff)) || (aBottom.Height < (aOverlay.Height + aYoff)))
            {
                logger.Warn(CLASS_NAME + ".PlaceOntoImage: Overlay+offset exceeds bottom!");
                return null;
            }

            Rectangle r1 = new Rectangle(0, 0, aBottom.Width, aBottom.Height);
            Rectangle r2 = new Rectangle(0, 0, aOverlay.Width, aOverlay.Height);
            Color[] pixelsB = new Color[aBottom.Width * aBottom.Height];
            aBottom.GetData(0, r1, pixelsB, 0, pixelsB.Length);
            Color[] pixelsO = new Color[aOverlay.Width * aOverlay.Height];
            aOverlay.GetData(0, r2, pixelsO, 0, pixelsO.Length);

            for (j = 0; j < aOverlay.Height; j++)
            {
                for (i = 0; i < aOverlay.Width; i++)
                {
                    Color pxlO = pixelsO[j * aOverlay.Width + i];
                    // Only fully transparent overlay pixels are skipped; any other pixel, even a
                    // partly transparent one, replaces the bottom pixel outright with no blending.
                    if (pxlO.A == 0) { continue;  }
                    pixelsB[((j + aYoff) * aBottom.Width + (i + aXoff))] = pxlO;
                }
            }

            aBottom.SetData(pixelsB);
            return aBottom;
        }

        /// <summary>
        /// Returns a new texture with the pixel order reversed, which mirrors the image both
        /// horizontally and vertically, the same as a 180-degree turn; the input texture is left
        /// untouched.
        /// </summary>
        static public Texture2D FlipImage(Texture2D aTx)
        {
            int i;
            int nsize = aTx.Width * aTx.Height;
            Rectangle r = new Rectangle(0, 0, aTx.Width, aTx.Height);
            Color[] pixels = new Color[nsize];                   // picture we pull
            aTx.GetData(0, r, pixels, 0, pixels.Length);

            Color[] newPixels = new Color[nsize];
            for (i = 0; i < nsize; i++)
            {
                newPixels[nsize - 1 - i] = pixels[i];
            }

            Texture2D txOut = new Texture2D(aTx.GraphicsDevice, aTx.Width, aTx.Height);
            txOut.SetData(newPixels);
            return txOut;
        }

        /// <summary>
        /// Stretches a one-pixel texture into a line aLen long and 1 pixel thick, rotated about its
        /// start point. A shared texture is reused on every call.
        /// </summary>
        static public void DrawAngledLine(SpriteBatch aSpriteBatch, Color aColor, int aX, int aY, int aLen, float aRotation)
        {
            Texture2D rect = GetWhitePixel(aSpriteBatch.GraphicsDevice);
            Rectangle r = new Rectangle(aX, aY, aLen, 1);
            aSpriteBatch.Draw(rect, r, null, aColor, aRotation, new Vector2(0, 0), SpriteEffects.None, 0);
        }

        static public void DrawRectangle(SpriteBatch aSpriteBatch, Color aColor,
                                        int aX, int aY, int aWidth, int aHeight, int aThickness, float aRotation)
        {
            Texture2D rect = GetWhitePixel(aSpriteBatch.GraphicsDevice);

            // The outline is four filled strips (top, left, right and bottom), each aThickness
            // wide and lying inside the aX, aY, aWidth, aHeight box; each strip is rotated by
            // aRotation about its own top-left corner.
            aSpriteBatch.Draw(rect, new Rectangle(aX, aY, aWidth, aThickness), null, aColor, aRotation, new Vector2(0, 0), SpriteEffects.None, 0);
            aSpriteBatch.Draw(rect, new Rectangle(aX, aY, aThickness, aHeight), null, aColor, aRotation, new Vector2(0, 0), SpriteEffects.None, 0);
            aSpriteBatch.Draw(rect, new Rectangle(aX + aWidth - aThickness, aY, aThickness, aHeight), null, aColor, aRotation, new Vector2(0, 0), SpriteEffects.None, 0);
            aSpriteBatch.Draw(rect, new Rectangle(aX, aY + aHeight - aThickness, aWidth, aThickness), null, aColor, aRotation, new Vector2(0, 0), SpriteEffects.None, 0);
        }

        /// <summary>
        /// Creates a new 1x1 texture on every call, unlike the shared pixel used by the line and
        /// rectangle helpers.
        /// </summary>
        static public Texture2D ColorToTexture(SpriteBatch aSpriteBatch, Color aColor)
        {
            Texture2D rect = new Texture2D(aSpriteBatch.GraphicsDevice, 1, 1);
            rect.SetData(new[] { aColor });
            return rect;
        }

        static public Texture2D ColorToTexture(SpriteBatch aSpriteBatch, Color aColor, int xDim, int yDim)
        {
            int i;
            // Both sides are capped at 4000 pixels before the texture and fill array are made, so
            // a 5000x10 request yields a 4000x10 texture.
            if (xDim > 4000) { xDim = 4000; }
            if (yDim > 4000) { yDim = 4000; }
            Texture2D rect = new Texture2D(aSpriteBatch.GraphicsDevice, xDim, yDim);
            Color[] pixels = new Color[xDim * yDim];
            for (i = 0; i < pixels.Length; i++)
            {
                pixels[i] = aColor;
            }

            rect.SetData(pixels);
            return rect;
        }

        static public void DrawAngledTexture(SpriteBatch aSpriteBatch, Texture2D aTexture, int aX, int aY, int aWidth, int aHeight, float aRotation)
        {
            // The origin is the texture's center in texture pixels, so the image is centered on
            // (aX, aY) and turns around that point; a 64x32 texture gets origin (32, 16).
            int px = aTexture.Width / 2;
            int py = aTexture.Height / 2;

            aSpriteBatch.Draw(aTexture, new Rectangle(aX, aY, aWidth, aHeight), null, Color.White, aRotation, new Vector2(px, py), SpriteEffects.None, 0);
        }

        static public Texture2D GenerateTexture(SpriteBatch aSpriteBatch, int aWidth, int aHeight, Color[] aColorArray)
        {
            // The array is read row by row from the top-left and should hold aWidth*aHeight
            // colors.
            Texture2D rect = new Texture2D(aSpriteBatch.GraphicsDevice, aWidth, aHeight);
            rect.SetData(aColorArray);
            return rect;
        }
    }
}
