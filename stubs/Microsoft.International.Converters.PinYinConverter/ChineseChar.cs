// Stand-in for Microsoft.International.Converters.PinYinConverter: only the members this program calls.
// The readings come from Unicode's Unihan data, in modified form (PinyinData.txt, see its header).
using System.Collections.ObjectModel;
using System.IO;

namespace Microsoft.International.Converters.PinYinConverter
{
    /// <summary>
    /// A Chinese character and its Mandarin readings.
    /// </summary>
    public class ChineseChar
    {
        private static readonly Lazy<Dictionary<char, string[]>> Readings = new Lazy<Dictionary<char, string[]>>(Load);

        public ChineseChar(char ch)
        {
            if (!Readings.Value.TryGetValue(ch, out var pinyins))
            {
                throw new ArgumentException($"'{ch}' is not a Chinese character with a known reading.", nameof(ch));
            }
            Pinyins = Array.AsReadOnly(pinyins);
        }

        /// <summary>
        /// Readings, most common first, in upper case with the tone as the last digit
        /// (1-4, 5 for the neutral tone; V stands for u-umlaut), e.g. "ZHONG1".
        /// </summary>
        public ReadOnlyCollection<string> Pinyins { get; }

        /// <summary>True when the character has a known Mandarin reading.</summary>
        public static bool IsValidChar(char ch)
        {
            return Readings.Value.ContainsKey(ch);
        }

        private static Dictionary<char, string[]> Load()
        {
            var readings = new Dictionary<char, string[]>();
            using var stream = typeof(ChineseChar).Assembly.GetManifestResourceStream("PinyinData.txt");
            using var reader = new StreamReader(stream);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }
                var parts = line.Split(' ');
                readings[(char)Convert.ToInt32(parts[0], 16)] = parts[1..];
            }
            return readings;
        }
    }
}
