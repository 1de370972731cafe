// Stand-in for unvell.ReoGrid: only the members this program calls.
using System.Collections.Concurrent;

namespace unvell.ReoGrid.FontFamilyManager
{
    /// <summary>
    /// Font files registered by family name, so that cells can show fonts that are not installed.
    /// </summary>
    public class FontManager
    {
        private readonly ConcurrentDictionary<string, string> _fontPaths = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static FontManager Instance { get; } = new FontManager();

        public void AddFont(string familyName, string fontPath)
        {
            if (!string.IsNullOrEmpty(familyName) && !string.IsNullOrEmpty(fontPath))
            {
                _fontPaths[familyName] = fontPath;
            }
        }

        public void RemoveFont(string familyName)
        {
            if (familyName != null)
            {
                _fontPaths.TryRemove(familyName, out _);
            }
        }

        /// <summary>The registered font file of a family, or null.</summary>
        internal string GetFontPath(string familyName)
        {
            return familyName != null && _fontPaths.TryGetValue(familyName, out var path) ? path : null;
        }
    }
}
