/*
 * Builds a PNG collage: the first argument is the output path, and every later argument names a
 * source image passed to ImageList.Combine.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace DALNEREX
{
    public class Program
    {
        // Usage: Example collage.png a.jpg b.png ...
        public static void Main(string[] args)
        {
            string[] filenames = new string[args.Length - 1];
            Array.Copy(args, 1, filenames, 0, filenames.Length);
            Bitmap collage = ImageList.Combine(filenames);
            collage.Save(args[0], ImageFormat.Png);
        }
    }
}
