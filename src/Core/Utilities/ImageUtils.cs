/*
 * Crops images and reshapes raw byte buffers. The two ImageSharp methods decode an asset's bytes
 * and crop a copy. They re-encode it as PNG when the asset's extension is "png" and as JPEG
 * otherwise. CropImage instead loads the file from disk with System.Drawing and passes the result
 * through a temporary PNG file. ResizeImageByte and ResizeImageArrayToBytes convert between a flat
 * row-major buffer and a [w,h] grid.
 */
using System;
using System.IO;
using Openlabs.Mgcxm.Assets;
using Openlabs.Mgcxm.Internal;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.Processing;

namespace SolneZo.Core.Utilities
{
    public static class ImageUtils
    {
        public static byte[] ImageSharpCropSquare(ImageFileAsset imageFile)
        {
            using var stream = new MemoryStream(imageFile.ReadImage());
            using var output = new MemoryStream();
            using (var image = Image.Load(stream))
            {
                try
                {
                    // An empty operation gives an independent copy, so the crop below leaves the
                    // loaded image untouched.
                    using var imageClone = image.Clone(x =>
                    {
                    });

                    if (imageClone.Width != imageClone.Height)
                    {
                        // Takes the centre square: an 800x600 image gives size 600 and a 600x600
                        // crop at (100, 0), trimming 100 pixels from each side.
                        var size = Math.Min(imageClone.Width, imageClone.Height);
                        var cropRectangle = new Rectangle((imageClone.Width - size) / 2,
                            (imageClone.Height - size) / 2,
                            size, size);
                        
                        // The logged source size is the asset's reported Width and Height, not the
                        // decoded image's.
                        Logger.Warning($"Cropping image: ({image.Bounds().X}, {image.Bounds().Y}: {imageFile.Width}x{imageFile.Height}) --> ({cropRectangle.X}, {cropRectangle.Y}: {cropRectangle.Width}x{cropRectangle.Height})");
                        imageClone.Mutate(x => x.Crop(cropRectangle));
                    }

                    // The match is exact, so any other extension string, including a different
                    // case, is encoded as JPEG.
                    imageClone.Save(output, imageFile.Extension == "png" ? new PngEncoder() : new JpegEncoder());
                    return output.ToArray();
                }
                finally
                {
                    stream.Close();
                    output.Close();
                }
            }
        }
        
        /// <summary>
        /// Crops the width x height region at (x, y); a region past the image's bounds throws.
        /// </summary>
        public static byte[] ImageSharpCrop(ImageFileAsset imageFile, int x, int y, int width, int height)
        {
            using var stream = new MemoryStream(imageFile.ReadImage());
            using var output = new MemoryStream();
            using (var image = Image.Load(stream))
            {
                try
                {
                    Logger.Warning($"Cropping image: ({image.Bounds().X}, {image.Bounds().Y}: {imageFile.Width}x{imageFile.Height}) --> ({x}, {y}: {width}x{height})");
                    using var imageClone = image.Clone(i => i
                            .Crop(new Rectangle(x, y, width, height)));
                    imageClone.Save(output, imageFile.Extension == "png" ? new PngEncoder() : new JpegEncoder());
                    return output.ToArray();
                }
                finally
                {
                    stream.Close();
                    output.Close();
                }
            }
        }
        
        public static byte[] CropImage(ImageFileAsset imageFile, int width, int height)
        {
            // Builds paths under the working directory's assets/images, so it relies on the file
            // already existing there.
            string savedImagePath = $"{Environment.CurrentDirectory}/assets/images/" + imageFile.FileName;
            string croppedImagePath = $"{Environment.CurrentDirectory}/assets/images/temp_{width}x{height}_" + imageFile.FileName;
            using System.Drawing.Image imgPhoto = System.Drawing.Image.FromFile(savedImagePath);
            // The output bitmap has the requested size. The photo is drawn at its own size with a
            // width-dependent horizontal offset, so only the part falling inside width x height is
            // kept.
            using var bmPhoto = new System.Drawing.Bitmap(width, height);
            using System.Drawing.Graphics grPhoto = System.Drawing.Graphics.FromImage(bmPhoto);
            grPhoto.DrawImage(imgPhoto,
                new System.Drawing.Rectangle(
                    new System.Drawing.Point(-(imgPhoto.Width / 2 + -770 + 30 + 97), 0),
                    new System.Drawing.Size(imgPhoto.Width, imgPhoto.Height))
                //x,y,photoWidth,photoHeight
            );
            // The result is always PNG, whatever the source format, and the temporary file is
            // deleted once its bytes are read.
            bmPhoto.Save(croppedImagePath, System.Drawing.Imaging.ImageFormat.Png);
            byte[] imageBytes = File.ReadAllBytes(croppedImagePath);
            File.Delete(croppedImagePath);
            return imageBytes;
        }

        public static byte[,] ResizeImageByte(byte[] data, int w, int h)
        {
            // Byte i lands at x = i % w, y = i / w; with w = 3, data[4] goes to [1, 1]. Data
            // shorter than w*h throws, and bytes past w*h are ignored.
            int size = w * h;
            var resultArray = new byte[w, h];
            int indexX = 0;
            int indexY = 0;
            for (int i = 0; i < size; i++)
            {
                resultArray[indexX, indexY] = data[i];
                indexX++;

                if (indexX >= w)
                {
                    indexY++;
                    indexX = 0;
                }
            }

            return resultArray;
        }

        /// <summary>
        /// Reads a [w,h] grid back into a flat row-major buffer, y outer and x inner, the order
        /// ResizeImageByte wrote, so a round trip gives the data back.
        /// </summary>
        public static byte[] ResizeImageArrayToBytes(byte[,] input)
        {
            // Length of a two-dimensional array counts every element, here w*h.
            var result = new byte[input.Length];
            int position = 0;
            for (int y = 0; y <= input.GetUpperBound(1); y++)
            {
                for (int x = 0; x <= input.GetUpperBound(0); x++)
                {
                    result[position++] = input[x, y];
                }
            }

            return result;
        }
    }
}
