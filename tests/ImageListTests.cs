/*
 * xUnit tests for ImageList's collage methods. Helpers build solid-colour bitmaps in memory, or
 * save them as temporary PNG files for the file-based Combine. Each test checks the collage size
 * and samples pixels at cell centres, where black marks a cell with no image. The Colors and Slots
 * tables are shared so that each expected colour can be matched to the slot it should land in.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace DALNEREX
{
    public class ImageListTests
    {
        // Red is left out: Combine6 stamps its labels in red.
        private static readonly Color[] Colors =
        {
            Color.Blue, Color.Lime, Color.Yellow, Color.Cyan, Color.Magenta, Color.White, Color.Gray,
        };

        // Sources are large enough that Combine6's labels stay clear of their centres.
        private static Bitmap[] Solids(int count, int width = 400, int height = 300)
        {
            // Colors has seven entries, so count must be at most 7, or Colors[i] throws.
            Bitmap[] images = new Bitmap[count];
            for (int i = 0; i < count; ++i)
            {
                images[i] = Solid(Colors[i], width, height);
            }
            return images;
        }

        private static Bitmap Solid(Color color, int width, int height)
        {
            Bitmap image = new Bitmap(width, height);
            Graphics graph = Graphics.FromImage(image);
            graph.Clear(color);
            // The Graphics is disposed before the bitmap is returned, so the caller gets only the
            // bitmap.
            graph.Dispose();
            return image;
        }

        private static void AssertColor(Color expected, Bitmap bitmap, int x, int y)
        {
            // Comparing ARGB values avoids Color.Equals, which also compares whether a colour is
            // named; GetPixel returns unnamed colours, so Color.Blue would not equal a blue pixel.
            Assert.Equal(expected.ToArgb(), bitmap.GetPixel(x, y).ToArgb());
        }

        // Centres of Combine6's slots in a 300x240 collage: the large one first.
        private static readonly Point[] Slots =
        {
            new Point(200, 80), new Point(50, 40), new Point(50, 120), new Point(50, 200),
            new Point(150, 200), new Point(250, 200),
        };

        private static bool ContainsRed(Bitmap image)
        {
            for (int y = 0; y < image.Height; ++y)
            {
                for (int x = 0; x < image.Width; ++x)
                {
                    Color pixel = image.GetPixel(x, y);
                    // None of the Colors entries passes this test: Magenta has B 255, Yellow has G
                    // 255, and Gray is 128 on every channel. Only the labels count as red.
                    if (pixel.R > 200 && pixel.G < 50 && pixel.B < 50)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // Writes the images as PNG files to a temporary folder and combines those files.
        private static Bitmap CombineFiles(params Bitmap[] images)
        {
            // A random folder name keeps parallel runs apart, and the recursive delete removes the
            // folder and its PNGs once Combine returns.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string[] filenames = new string[images.Length];
            for (int i = 0; i < images.Length; ++i)
            {
                filenames[i] = Path.Combine(folder, i + ".png");
                images[i].Save(filenames[i], ImageFormat.Png);
            }
            Bitmap result = ImageList.Combine(filenames);
            Directory.Delete(folder, true);
            return result;
        }

        [Fact]
        public void Combine_FromFiles_AveragesSizesIntoCombine6()
        {
            Bitmap result = CombineFiles(Solid(Colors[0], 900, 600), Solid(Colors[1], 700, 500));

            // Expected size is the average of the sources: (900+700)/2 = 800 and (600+500)/2 =
            // 550. The probes are Slots scaled from 300x240; for example, (200,80) becomes about
            // (533,183).
            Assert.Equal(new Size(800, 550), result.Size);
            AssertColor(Colors[0], result, 530, 180);
            AssertColor(Colors[1], result, 130, 90);
            // The third slot, (50,120) scaled to about (133,275), is black because only two files
            // were given.
            AssertColor(Color.Black, result, 130, 270);
        }

        [Fact]
        public void Combine_Grid_FillsCellsRowByRow()
        {
            Bitmap[] images = Solids(4);

            Bitmap grid = ImageList.Combine4(images, 0, 100, 80);
            Bitmap column = ImageList.Combine2(images, 0, 100, 80);

            // Combine4 with 100x80 cells gives two columns of two rows. Combine2 stacks its cells
            // in one column, giving 100x160.
            Assert.Equal(new Size(200, 160), grid.Size);
            AssertColor(Colors[0], grid, 50, 40);
            AssertColor(Colors[1], grid, 150, 40);
            AssertColor(Colors[2], grid, 50, 120);
            AssertColor(Colors[3], grid, 150, 120);
            Assert.Equal(new Size(100, 160), column.Size);
            AssertColor(Colors[0], column, 50, 40);
            AssertColor(Colors[1], column, 50, 120);
        }

        [Fact]
        public void Combine6_PutsStartImageLargeAndFiveMoreSmall()
        {
            Bitmap result = ImageList.Combine6(Solids(6), 0, 300, 240);
            Bitmap viaCombine5 = ImageList.Combine5(Solids(6), 0, 300, 240);

            Assert.Equal(new Size(300, 240), result.Size);
            for (int i = 0; i < Slots.Length; ++i)
            {
                AssertColor(Colors[i], result, Slots[i].X, Slots[i].Y);
                // Combine5 is expected to produce the same slot layout and colours as Combine6.
                AssertColor(Colors[i], viaCombine5, Slots[i].X, Slots[i].Y);
            }
        }

        [Fact]
        public void Combine7To9_NestTheRestIntoTheFourthCell()
        {
            Bitmap combine7 = ImageList.Combine7(Solids(7), 0, 300, 240);
            Bitmap combine8 = ImageList.Combine8(Solids(5), 0, 300, 240);
            Bitmap combine9 = ImageList.Combine9(Solids(5), 0, 300, 240);

            foreach (Bitmap result in new[] { combine7, combine8, combine9 })
            {
                // Each collage is 2x2 cells of 300x240. The first three images fill three cells
                // whole, and the fourth cell holds a nested collage.
                Assert.Equal(new Size(600, 480), result.Size);
                AssertColor(Colors[0], result, 150, 120);
                AssertColor(Colors[1], result, 450, 120);
                AssertColor(Colors[2], result, 150, 360);
            }
            // Combine4 of images 3 to 6, shrunk into the fourth cell.
            AssertColor(Colors[3], combine7, 375, 300);
            // The 300x240 fourth cell splits into 150x120 cells, so the first nested centre is
            // 300+75, 240+60 = (375,300).
            AssertColor(Colors[4], combine7, 525, 300);
            AssertColor(Colors[5], combine7, 375, 420);
            AssertColor(Colors[6], combine7, 525, 420);
            // Combine6 of images 3 and 4 in the fourth cell.
            foreach (Bitmap result in new[] { combine8, combine9 })
            {
                // The nested Combine6 fills the whole fourth cell, so each slot centre is simply
                // shifted by 300 and 240. With five images, only images 3 and 4 are left, and the
                // third slot stays black.
                AssertColor(Colors[3], result, 300 + Slots[0].X, 240 + Slots[0].Y);
                AssertColor(Colors[4], result, 300 + Slots[1].X, 240 + Slots[1].Y);
                AssertColor(Color.Black, result, 300 + Slots[2].X, 240 + Slots[2].Y);
            }
        }

        [Fact]
        public void Combine_FromFiles_TurnsPortraitAndCountsItAsLandscape()
        {
            Bitmap result = CombineFiles(Solid(Colors[0], 900, 600), Solid(Colors[1], 500, 700));

            // The 500x700 portrait is counted as 700x500, so the average is still 800x550.
            Assert.Equal(new Size(800, 550), result.Size);
            AssertColor(Colors[1], result, 130, 90);
        }

        [Fact]
        public void StartIndex_ShiftsWhichImagesAreUsed()
        {
            Bitmap[] images = Solids(4);

            // Starting at index 1 leaves three images for four cells, so the last cell is black.
            Bitmap grid = ImageList.Combine(images, 1, 100, 80, 2, 2);
            Bitmap featured = ImageList.Combine6(images, 2, 300, 240);

            AssertColor(Colors[1], grid, 50, 40);
            AssertColor(Colors[3], grid, 50, 120);
            AssertColor(Color.Black, grid, 150, 120);
            // Starting at 2, only images 2 and 3 remain, so the large slot gets image 2 and the
            // first small slot gets image 3.
            AssertColor(Colors[2], featured, Slots[0].X, Slots[0].Y);
            AssertColor(Colors[3], featured, Slots[1].X, Slots[1].Y);
            AssertColor(Color.Black, featured, Slots[2].X, Slots[2].Y);
        }

        [Fact]
        public void FewerImagesThanCells_LeavesTheRestBlack()
        {
            Bitmap grid = ImageList.Combine3(Solids(3), 0, 100, 80);
            Bitmap featured = ImageList.Combine6(Solids(1), 0, 300, 240);

            AssertColor(Colors[2], grid, 50, 120);
            // Three images in a 2x2 layout leave the fourth cell black.
            AssertColor(Color.Black, grid, 150, 120);
            AssertColor(Colors[0], featured, Slots[0].X, Slots[0].Y);
            for (int i = 1; i < Slots.Length; ++i)
            {
                AssertColor(Color.Black, featured, Slots[i].X, Slots[i].Y);
            }
        }

        [Fact]
        public void Combine6_StampsRedIndexOntoTheCallersSources()
        {
            Bitmap[] images = Solids(2);

            // The returned collage is discarded; the test checks that the red labels were drawn
            // onto the caller's source bitmaps.
            ImageList.Combine6(images, 0, 300, 240);

            foreach (Bitmap image in images)
            {
                Assert.True(ContainsRed(image));
            }
            // A freshly made solid bitmap has no red pixel, so the red found above came from
            // Combine6.
            Assert.False(ContainsRed(Solid(Colors[0], 400, 300)));
            // A collage too small for even a 1-point label keeps its labels at 1 point.
            Assert.Equal(new Size(40, 40), ImageList.Combine6(Solids(2), 0, 40, 40).Size);
        }

        [Fact]
        public void TooFewImages_Throw()
        {
            // An empty file list is expected to throw DivideByZeroException.
            Assert.Throws<DivideByZeroException>(() => ImageList.Combine(new string[0]));
            // Combine6 accepts a single image (see the test above), but a start index equal to the
            // image count throws.
            Assert.Throws<IndexOutOfRangeException>(() => ImageList.Combine6(Solids(2), 2, 300, 240));
            // Combine7 with only two images throws, while Combine8 and Combine9 accepted five
            // images above.
            Assert.Throws<IndexOutOfRangeException>(() => ImageList.Combine7(Solids(2), 0, 300, 240));
        }
    }
}
