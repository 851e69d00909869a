/*
 * Tests the ImageUtils square crop, region crop, resize and byte-grid helpers on real images. The
 * Asset helper draws a blue image with a red rectangle, saves it under assets/images in a
 * temporary working directory, and loads it back through AssetManager by its relative path, so
 * each test can tell from the red and blue pixels where a crop landed. xUnit makes a new instance
 * for each test, so every test gets its own directory, which Dispose removes.
 */
using Openlabs.Mgcxm.Assets;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.PixelFormats;
using SolneZo.Core.Utilities;

namespace SolneZo.Tests {
    /// <summary>
    /// The working directory belongs to the whole process, so xUnit's collection keeps the classes
    /// that share it from running in parallel.
    /// </summary>
    [Collection(TempWorkingDirectory.Collection)]
    public class ImageTests : IDisposable {
        private readonly TempWorkingDirectory _directory = new();

        public void Dispose() => _directory.Dispose();

        /// <summary>
        /// Saves a width x height blue image with a red region under assets/images and loads it
        /// the way the library's callers do.
        /// </summary>
        private static ImageFileAsset Asset(string name, int width, int height, Rectangle red) {
            // The background is blue, and the red rectangle covers Left..Right-1 by Top..Bottom-1,
            // because Right and Bottom are exclusive.
            using (var image = new Image<Rgba32>(width, height, Color.Blue)) {
                for (var y = red.Top; y < red.Bottom; y++)
                    for (var x = red.Left; x < red.Right; x++)
                        image[x, y] = Color.Red;
                // ImageSharp chooses the encoder from the file extension, so a ".jpg" name writes
                // JPEG and a ".png" name writes PNG.
                image.Save(System.IO.Path.Combine("assets", "images", name));
            }
            // Result blocks until the asynchronous load has finished.
            return AssetManager.Load<ImageFileAsset>("images/" + name).Result;
        }

        [Fact]
        public void ImageSharpCropSquare_CropsTheCentreAndKeepsTheFormat() {
            // The red strip fills x 0..49 of a 400x300 image. The centred 300x300 square starts at
            // x = (400-300)/2 = 50, so the strip is cut off and pixel (0,0) is blue.
            var png = ImageUtils.ImageSharpCropSquare(Asset("wide.png", 400, 300, new Rectangle(0, 0, 50, 300)));
            Assert.Equal(PngFormat.Instance, Image.DetectFormat(png));
            using (var image = Image.Load<Rgba32>(png)) {
                Assert.Equal((300, 300), (image.Width, image.Height));
                Assert.Equal(Color.Blue.ToPixel<Rgba32>(), image[0, 0]);
            }

            // A 200x260 JPEG crops to a 200x200 square, taking the shorter side, and the output
            // stays JPEG.
            var jpeg = ImageUtils.ImageSharpCropSquare(Asset("tall.jpg", 200, 260, new Rectangle(0, 0, 1, 1)));
            Assert.Equal(JpegFormat.Instance, Image.DetectFormat(jpeg));
            Assert.Equal(200, Image.Identify(jpeg).Height);
        }

        [Fact]
        public void ImageSharpCrop_GivesTheRegionOffTheOrigin() {
            // The red area matches the requested region exactly, so red at both corners, (0,0) and
            // (79,59), shows that the crop started at (100,50).
            var asset = Asset("region.png", 400, 300, new Rectangle(100, 50, 80, 60));
            using (var image = Image.Load<Rgba32>(ImageUtils.ImageSharpCrop(asset, 100, 50, 80, 60))) {
                Assert.Equal((80, 60), (image.Width, image.Height));
                Assert.Equal(Color.Red.ToPixel<Rgba32>(), image[0, 0]);
                Assert.Equal(Color.Red.ToPixel<Rgba32>(), image[79, 59]);
            }

            // 350 + 80 = 430 runs past the 400-pixel width. ThrowsAny also accepts exception types
            // derived from ArgumentException.
            Assert.ThrowsAny<ArgumentException>(() => ImageUtils.ImageSharpCrop(asset, 350, 0, 80, 60));
        }

        [Fact]
        public void CropImage_GivesPngOfTheSizeAndLeavesNoTempFile() {
            var bytes = ImageUtils.CropImage(Asset("banner.png", 1000, 400, new Rectangle(0, 0, 1, 1)), 300, 200);

            Assert.Equal(PngFormat.Instance, Image.DetectFormat(bytes));
            Assert.Equal((300, 200), (Image.Identify(bytes).Width, Image.Identify(bytes).Height));
            // Only the source file is left in assets/images, so any file CropImage writes there
            // while it works must already be gone.
            Assert.Equal(new[] { "banner.png" }, Directory.GetFiles(System.IO.Path.Combine("assets", "images")).Select(System.IO.Path.GetFileName));
        }

        [Fact]
        public void ByteGrids_KeepTheirBytesInPlace() {
            // The grid is indexed [x, y] and takes its value from index y*width + x: [1,0] reads
            // index 1 (value 2), and [2,1] reads index 5 (value 6).
            var grid = ImageUtils.ResizeImageByte(new byte[] { 1, 2, 3, 4, 5, 6 }, 3, 2);
            Assert.Equal((2, 6), (grid[1, 0], grid[2, 1]));
            // Flattening the grid gives back the original bytes in their original order.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, ImageUtils.ResizeImageArrayToBytes(grid));

            // Two bytes cannot fill a 2x2 grid, and reading past the end of the input throws
            // instead of padding.
            Assert.Throws<IndexOutOfRangeException>(() => ImageUtils.ResizeImageByte(new byte[] { 1, 2 }, 2, 2));
        }
    }
}
