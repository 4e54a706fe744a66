/*
 * Builds a single collage bitmap on a black background from several images. The file-based Combine
 * loads each file, turns portrait images to landscape and averages their sizes. Whatever the
 * number of images, it hands the list to Combine6, which draws the first image large in the
 * top-right and up to five small ones along the left and bottom. Combine6 first writes each
 * image's red index label into the source bitmap itself. The other overloads draw a plain
 * row-major grid, or, in Combine7 to Combine9, a 2x2 grid whose fourth cell is a nested collage.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace DALNEREX
{
    public class ImageList
    {
        /// <summary>
        /// Loads every named file, makes it landscape and composes the images with Combine6 at
        /// their average size. The array must hold at least one name; with none, the averaging
        /// divides by zero and throws.
        /// </summary>
        public static Bitmap Combine(string[] filenames)
        {
            List<Bitmap> imgs = new List<Bitmap>();
            Bitmap result = null;
            int widthAvg = 0;
            int heightAvg = 0;

            for (int i = 0; i < filenames.Length; ++i)
            {
                // The file is copied into a MemoryStream so it can be closed at once. GDI+ needs
                // the stream a Bitmap was built from to stay open for the bitmap's life, so
                // building from the FileStream would keep the file locked.
                FileStream fileStream = new FileStream(filenames[i], FileMode.Open, FileAccess.Read);
                MemoryStream memStream = new MemoryStream();
                fileStream.CopyTo(memStream);
                fileStream.Close();
                memStream.Flush();
                Bitmap img = new Bitmap(memStream);

                // Portrait images are turned a quarter turn clockwise so every entry has width >=
                // height; a 600x800 image becomes 800x600 before its size is summed. Square images
                // take the first branch unchanged.
                if (img.Size.Width >= img.Size.Height)
                {
                    imgs.Add(img);
                    widthAvg += img.Size.Width;
                    heightAvg += img.Size.Height;
                }
                else
                {
                    img.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    imgs.Add(img);
                    widthAvg += img.Size.Width;
                    heightAvg += img.Size.Height;
                }
            }

            // These are integer averages of the sizes after rotation: 1200x800 and 800x600 give
            // 1000x700, which becomes the whole output size of Combine6.
            widthAvg /= imgs.Count;
            heightAvg /= imgs.Count;

            // Every case, default included, makes the same Combine6 call, so the count doesn't
            // change the layout and images past the sixth are not drawn.
            switch (imgs.Count)
            {
                case 2:
                    {
                        result = Combine6(imgs.ToArray(), 0, widthAvg, heightAvg);
                        break;
                    }
                case 3:
                    {
                        result = Combine6(imgs.ToArray(), 0, widthAvg, heightAvg);
                        break;
                    }
                case 4:
                    {
                        result = Combine6(imgs.ToArray(), 0, widthAvg, heightAvg);
                        break;
                    }
                case 5:
                    {
                        result = Combine6(imgs.ToArray(), 0, widthAvg, heightAvg);
                        break;
                    }
                case 6:
                    {
                        result = Combine6(imgs.ToArray(), 0, widthAvg, heightAvg);
                        break;
                    }
                default:
                    {
                        result = Combine6(imgs.ToArray(), 0, widthAvg, heightAvg);
                        break;
                    }
            }

            // Combine6 has already drawn these bitmaps into its own new bitmap, so they can be
            // released; only the result goes back to the caller.
            foreach (Bitmap img in imgs)
            {
                img.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Lays images out row by row from startIndex across a countX by countY grid of maxWidth by
        /// maxHeight cells, so the result is maxWidth*countX by maxHeight*countY. Each image is
        /// stretched to fill its cell, whatever its aspect ratio. Both loops stop when images run
        /// out, and the remaining cells stay black; a startIndex at or past the end gives an
        /// all-black bitmap.
        /// </summary>
        public static Bitmap Combine(Bitmap[] images, int startIndex, int maxWidth, int maxHeight, int countX, int countY)
        {
            Bitmap result = new Bitmap(maxWidth * countX, maxHeight * countY);
            Graphics graph = Graphics.FromImage(result);
            int imageIndex = startIndex;
            graph.InterpolationMode = InterpolationMode.High;
            graph.SmoothingMode = SmoothingMode.HighQuality;
            graph.Clear(Color.Black);
            for (int i = 0; i < countY && imageIndex < images.Length; ++i)
            {
                for (int j = 0; j < countX && imageIndex < images.Length; ++j)
                {
                    // With 500x400 cells, row 1, column 0 covers x 0 to 499 and y 400 to 799.
                    Rectangle destRect = new Rectangle(j * maxWidth, i * maxHeight, maxWidth, maxHeight);
                    Rectangle srcRect = new Rectangle(0, 0, images[imageIndex].Width, images[imageIndex].Height);
                    graph.DrawImage(images[imageIndex++], destRect, srcRect, GraphicsUnit.Pixel);
                    graph.Save();
                }
            }
            graph.Dispose();
            return result;
        }
        /// <summary>
        /// One column of two rows: a maxWidth by 2*maxHeight bitmap with images[startIndex] on top
        /// and the next image below it.
        /// </summary>
        public static Bitmap Combine2(Bitmap[] images, int startIndex, int maxWidth, int maxHeight)
        {
            return Combine(images, startIndex, maxWidth, maxHeight, 1, 2);
        }
        /// <summary>
        /// Combine3 and Combine4 both give a 2x2 grid; with three images the bottom-right cell
        /// stays black.
        /// </summary>
        public static Bitmap Combine3(Bitmap[] images, int startIndex, int maxWidth, int maxHeight)
        {
            return Combine(images, startIndex, maxWidth, maxHeight, 2, 2);
        }
        public static Bitmap Combine4(Bitmap[] images, int startIndex, int maxWidth, int maxHeight)
        {
            return Combine(images, startIndex, maxWidth, maxHeight, 2, 2);
        }
        /// <summary>
        /// Forwards to Combine6, so five images get that layout with the sixth slot left black.
        /// </summary>
        public static Bitmap Combine5(Bitmap[] images, int startIndex, int maxWidth, int maxHeight)
        {
            return Combine6(images, startIndex, maxWidth, maxHeight);
        }
        /// <summary>
        /// Draws up to six images from startIndex into one maxWidth by maxHeight bitmap. The first
        /// fills the top-right two-thirds region, and the next five take one-third cells: down the
        /// left column, then along the bottom row from its middle to its right. startIndex must be
        /// a valid index, because srcRect reads images[startIndex] before any bounds check. Each
        /// image gets its index within images, not its slot number, written onto it in red, so the
        /// caller's bitmaps are changed.
        /// </summary>
        public static Bitmap Combine6(Bitmap[] images, int startIndex, int maxWidth, int maxHeight)
        {
            Bitmap result = new Bitmap(maxWidth, maxHeight);
            Graphics graph = Graphics.FromImage(result);
            int imageIndex = startIndex;
            Font labelFont = new Font(FontFamily.GenericMonospace, 72, FontStyle.Bold);
            // Both label points come from the output size but are used as pixel positions inside
            // each source image. With a 1000x700 output the first label sits at (25, 17) and the
            // others at (50, 35).
            Point textPoint1 = new Point(result.Width / 20, result.Height / 20);
            Point textPoint2 = new Point(result.Width / 40, result.Height / 40);

            // With maxWidth 1000 and maxHeight 700, integer division puts the large slot at (333,
            // 0) with size 666x466, and each small slot is 333x233.
            Rectangle destRect = new Rectangle(maxWidth / 3, 0, maxWidth * 2 / 3, maxHeight * 2 / 3);
            Rectangle srcRect = new Rectangle(0, 0, images[startIndex].Width, images[startIndex].Height);
            graph.InterpolationMode = InterpolationMode.High;
            graph.SmoothingMode = SmoothingMode.HighQuality;
            graph.Clear(Color.Black);

            // The first label keeps the fixed 72-point size; only the later slots run the resize
            // loops.
            if (imageIndex < images.Length)
            {
                Graphics sourceGraph = Graphics.FromImage(images[imageIndex]);
                sourceGraph.DrawString(imageIndex.ToString(), labelFont, Brushes.Red, textPoint2);
                sourceGraph.Save();
                sourceGraph.Dispose();
                graph.DrawImage(images[imageIndex++], destRect, srcRect, GraphicsUnit.Pixel);
            }
            if (imageIndex < images.Length)
            {
                Graphics sourceGraph = Graphics.FromImage(images[imageIndex]);
                // Second slot: the top-left cell.
                destRect = new Rectangle(0, 0, maxWidth / 3, maxHeight / 3);
                srcRect = new Rectangle(0, 0, images[imageIndex].Width, images[imageIndex].Height);
                SizeF textLength = sourceGraph.MeasureString(imageIndex.ToString(), labelFont);
                // The first loop grows labelFont until its text is at least maxHeight / 20 pixels
                // tall. The second shrinks it until it is no taller than that, or down to 1 point,
                // the smallest size a font takes. The target uses integer division, and the
                // resulting labelFont carries over into the next slot.
                while(maxHeight / 20 > textLength.Height)
                {
                    // The new Font is built from the old one's family, size and style inside the
                    // using, and the old one is disposed only afterwards, so each step releases
                    // the font it replaces.
                    using (Font font = labelFont) labelFont = new Font(font.FontFamily, font.Size + 1, font.Style);
                    textLength = sourceGraph.MeasureString(imageIndex.ToString(), labelFont);
                }
                // For maxHeight 700 the target is 35 pixels. For a maxHeight below 20 the target
                // is 0, so the grow loop never runs and the shrink loop steps down to 1 point.
                while (maxHeight / 20 < textLength.Height && labelFont.Size > 1)
                {
                    using (Font font = labelFont) labelFont = new Font(font.FontFamily, font.Size - 1, font.Style);
                    textLength = sourceGraph.MeasureString(imageIndex.ToString(), labelFont);
                }
                sourceGraph.DrawString(imageIndex.ToString(), labelFont, Brushes.Red, textPoint1);
                sourceGraph.Save();
                sourceGraph.Dispose();
                // DrawImage scales the whole labelled source into the slot, so the label shrinks
                // or grows along with the image.
                graph.DrawImage(images[imageIndex++], destRect, srcRect, GraphicsUnit.Pixel);
            }
            if (imageIndex < images.Length)
            {
                Graphics sourceGraph = Graphics.FromImage(images[imageIndex]);
                // Third slot: the middle of the left column, one third of the height down.
                destRect = new Rectangle(0, maxHeight / 3, maxWidth / 3, maxHeight / 3);
                srcRect = new Rectangle(0, 0, images[imageIndex].Width, images[imageIndex].Height);
                SizeF textLength = sourceGraph.MeasureString(imageIndex.ToString(), labelFont);
                while (maxHeight / 20 > textLength.Height)
                {
                    using (Font font = labelFont) labelFont = new Font(font.FontFamily, font.Size + 1, font.Style);
                    textLength = sourceGraph.MeasureString(imageIndex.ToString(), labelFont);
                }
                while (maxHeight / 20 < textLength.Height && labelFont.Size > 1)
                {
                    using (Font font = labelFont) labelFont = new Font(font.FontFamily, font.Size - 1, font.Style);
                    textLength = sourceGraph.MeasureString(imageIndex.ToString(), labelFont);
                }
                sourceGraph.DrawString(imageIndex.ToString(), labelFont, Brushes.Red, textPoint1);
                sourceGraph.Save();
                sourceGraph.Dispose();
                graph.DrawImage(images[imageIndex++], destRect, srcRect, GraphicsUnit.Pixel);
            }
            if (imageIndex < images.Length)
            {
                Graphics sourceGraph = Graphics.FromImage(images[imageIndex]);
                // Fourth slot: the bottom-left cell.
                destRect = new Rectangle(0, maxHeight * 2 / 3, maxWidth / 3, maxHeight / 3);
                srcRect = new Rectangle(0, 0, images[imageIndex].Width, images[imageIndex].Height);
                SizeF textLength = sourceGraph.MeasureString(imageIndex.ToString(), labelFont);
                while (maxHeight / 20 > textLength.Height)
                {
                    using (Font font = labelFont) labelFont = new Font(font.FontFamily, font.Size + 1, font.Style);
                    textLength = sourceGraph.MeasureString(imageIndex.ToString(), labelFont);
                }
                while (maxHeight / 20 < textLength.Height && labelFont.Size > 1)
                {
                    using (Font font = labelFont) labelFont = new Font(font.FontFamily, font.Size - 1, font.Style);
                    textLength = sourceGraph.MeasureString(imageIndex.ToString(), labelFont);
                }
                sourceGraph.DrawString(imageIndex.ToString(), labelFont, Brushes.Red, textPoint1);
                sourceGraph.Save();
                sourceGraph.Dispose();
                graph.DrawImage(images[imageIndex++], destRect, srcRect, GraphicsUnit.Pixel);
            }
            if (imageIndex < images.Length)
            {
                Graphics sourceGraph = Graphics.FromImage(images[imageIndex]);
                // Fifth slot: the middle of the bottom row.
                destRect = new Rectangle(maxWidth / 3, maxHeight * 2 / 3, maxWidth / 3, maxHeight / 3);
                srcRect = new Rectangle(0, 0, images[imageIndex].Width, images[imageIndex].Height);
                SizeF textLength = sourceGraph.MeasureString(imageIndex.ToString(), labelFont);
                while (maxHeight / 20 > textLength.Height)
                {
                    using (Font font = labelFont) labelFont = new Font(font.FontFamily, font.Size + 1, font.Style);
                    textLength = sourceGraph.MeasureString(imageIndex.ToString(), labelFont);
                }
                while (maxHeight / 20 < textLength.Height && labelFont.Size > 1)
                {
                    using (Font font = labelFont) labelFont = new Font(font.FontFamily, font.Size - 1, font.Style);
                    textLength = sourceGraph.MeasureString(imageIndex.ToString(), labelFont);
                }
                sourceGraph.DrawString(imageIndex.ToString(), labelFont, Brushes.Red, textPoint1);
                sourceGraph.Save();
                sourceGraph.Dispose();
                graph.DrawImage(images[imageIndex++], destRect, srcRect, GraphicsUnit.Pixel);
            }
            if (imageIndex < images.Length)
            {
                Graphics sourceGraph = Graphics.FromImage(images[imageIndex]);
                // Sixth and last slot: the bottom-right cell; images after this one are not drawn.
                destRect = new Rectangle(maxWidth * 2 / 3, maxHeight * 2 / 3, maxWidth / 3, maxHeight / 3);
                srcRect = new Rectangle(0, 0, images[imageIndex].Width, images[imageIndex].Height);
                SizeF textLength = sourceGraph.MeasureString(imageIndex.ToString(), labelFont);
                while (maxHeight / 20 > textLength.Height)
                {
                    using (Font font = labelFont) labelFont = new Font(font.FontFamily, font.Size + 1, font.Style);
                    textLength = sourceGraph.MeasureString(imageIndex.ToString(), labelFont);
                }
                while (maxHeight / 20 < textLength.Height && labelFont.Size > 1)
                {
                    using (Font font = labelFont) labelFont = new Font(font.FontFamily, font.Size - 1, font.Style);
                    textLength = sourceGraph.MeasureString(imageIndex.ToString(), labelFont);
                }
                sourceGraph.DrawString(imageIndex.ToString(), labelFont, Brushes.Red, textPoint1);
                sourceGraph.Save();
                sourceGraph.Dispose();
                graph.DrawImage(images[imageIndex++], destRect, srcRect, GraphicsUnit.Pixel);
            }
            // At this point labelFont has whatever size the last resize left it at. Disposing it
            // and the Graphics leaves the caller owning only the returned bitmap.
            graph.Dispose();
            labelFont.Dispose();
            return result;
        }
        /// <summary>
        /// Puts images[startIndex] to images[startIndex+2] into three cells of a 2x2 grid. The
        /// bottom-right cell holds a Combine4 grid of the next four images, scaled down from its
        /// 2*maxWidth by 2*maxHeight size into one cell. At least startIndex+3 images must exist or
        /// the indexing throws; if fewer than four follow, the nested grid just has black cells.
        /// </summary>
        public static Bitmap Combine7(Bitmap[] images, int startIndex, int maxWidth, int maxHeight)
        {
            int imageIndex = startIndex;
            // Array elements are evaluated left to right, so imageIndex has moved on by three when
            // it is passed to Combine4.
            Bitmap[] imagesModified = new Bitmap[]
            {
                images[imageIndex++],
                images[imageIndex++],
                images[imageIndex++],
                Combine4(images, imageIndex, maxWidth, maxHeight),
            };
            return Combine(imagesModified, 0, maxWidth, maxHeight, 2, 2);
        }
        /// <summary>
        /// Like Combine7, but the fourth cell holds a Combine6 collage of the images that follow.
        /// That collage is already maxWidth by maxHeight, and it needs at least one image after the
        /// first three. Building it stamps index labels onto those images.
        /// </summary>
        public static Bitmap Combine8(Bitmap[] images, int startIndex, int maxWidth, int maxHeight)
        {
            int imageIndex = startIndex;
            Bitmap[] imagesModified = new Bitmap[]
            {
                images[imageIndex++],
                images[imageIndex++],
                images[imageIndex++],
                Combine5(images, imageIndex, maxWidth, maxHeight),
            };
            return Combine(imagesModified, 0, maxWidth, maxHeight, 2, 2);
        }
        /// <summary>
        /// Combine5 forwards to Combine6, so this gives the same result as Combine8 for the same
        /// arguments.
        /// </summary>
        public static Bitmap Combine9(Bitmap[] images, int startIndex, int maxWidth, int maxHeight)
        {
            int imageIndex = startIndex;
            Bitmap[] imagesModified = new Bitmap[]
            {
                images[imageIndex++],
                images[imageIndex++],
                images[imageIndex++],
                Combine6(images, imageIndex, maxWidth, maxHeight),
            };
            return Combine(imagesModified, 0, maxWidth, maxHeight, 2, 2);
        }
    }
}
