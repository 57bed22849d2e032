// Stand-in for Stimulsoft.Base: the font files registered for rendering (kept as a list; the plain renderer draws no glyphs).
namespace Stimulsoft.Base
{
    public static class StiFontCollection
    {
        static readonly List<string> files = new();

        internal static IReadOnlyList<string> FontFiles { get { lock (files) return files.ToList(); } }

        public static void AddFontFile(string path)
        {
            if (!File.Exists(path)) throw new FileNotFoundException("Font file not found", path);
            lock (files) if (!files.Contains(path)) files.Add(path);
        }
    }
}
