namespace SolneZo.Tests {
    /// <summary>
    /// Makes a fresh working directory with assets/images for one test, and removes it after. The
    /// working directory is the process's, so the tests that use it share one collection.
    /// </summary>
    internal sealed class TempWorkingDirectory : IDisposable {
        public const string Collection = "Working directory";

        private readonly string _previous = Environment.CurrentDirectory;

        public TempWorkingDirectory() {
            Path = Directory.CreateTempSubdirectory("solnezo-").FullName;
            Directory.CreateDirectory(System.IO.Path.Combine(Path, "assets", "images"));
            Environment.CurrentDirectory = Path;
        }

        public string Path { get; }

        public void Dispose() {
            Environment.CurrentDirectory = _previous;
            Directory.Delete(Path, true);
        }
    }
}
