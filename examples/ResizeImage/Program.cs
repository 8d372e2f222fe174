// Resizes an image to fit a box and writes it as a JPEG: ResizeImage input output width height [quality]
using System;
using System.Drawing;
using System.IO;
using Dravafen.Drawing.Utility;

public static class Program
{
    public static void Main(string[] args)
    {
        var box = new Size(int.Parse(args[2]), int.Parse(args[3]));
        var quality = args.Length > 4 ? int.Parse(args[4]) : 85;
        using (var source = Image.FromFile(args[0]))
        using (var output = File.Create(args[1]))
        {
            var resized = ImageHelper.ResizeImage(source, box);
            Console.WriteLine("{0}: {1}x{2} -> {3}: {4}x{5}, JPEG quality {6}", args[0], source.Width, source.Height, args[1], resized.Width, resized.Height, quality);
            ImageHelper.WriteToStream(resized, output, Size.Empty, quality);
        }
    }
}
