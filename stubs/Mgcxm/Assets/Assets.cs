// Stand-in for the Openlabs.Mgcxm library's assets: files read from {current directory}/assets.
using SixLabors.ImageSharp;

namespace Openlabs.Mgcxm.Assets {
    /// <summary>
    /// Base of the data transfer objects.
    /// </summary>
    public abstract class ObjectDTO { }

    public class FileAsset {
        protected string Path { get; private set; }
        protected byte[] Data { get; private set; }

        internal virtual void Open(string path) {
            Path = path;
            Data = File.ReadAllBytes(path);
        }

        public string ReadString() => System.Text.Encoding.UTF8.GetString(Data);
    }

    public class ImageFileAsset : FileAsset {
        public int Width { get; private set; }
        public int Height { get; private set; }
        /// <summary>
        /// The extension without its dot, as the file name has it.
        /// </summary>
        public string Extension => System.IO.Path.GetExtension(Path).TrimStart('.');
        public string FileName => System.IO.Path.GetFileName(Path);

        internal override void Open(string path) {
            base.Open(path);
            var info = Image.Identify(Data);
            Width  = info.Width;
            Height = info.Height;
        }

        public byte[] ReadImage() => Data;
    }

    public static class AssetManager {
        /// <summary>
        /// Reads {current directory}/assets/{name}; a missing file faults the task.
        /// </summary>
        public static Task<T> Load<T>(string name) where T : FileAsset, new() => Task.Run(() => {
            var asset = new T();
            asset.Open(System.IO.Path.Combine(Environment.CurrentDirectory, "assets", name));
            return asset;
        });
    }
} // namespace Openlabs.Mgcxm.Assets
