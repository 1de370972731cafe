using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using Xunit;

namespace Program.Tests
{
    public class PackUriTests
    {
        private static readonly Regex PackUri = new(@"/([\w.]+);component/([^""'\s<>{},]+\.\w+)(?![\w{])");

        /// <summary>
        /// Every literal pack URI in the numbered parts names a .baml or file compiled into the
        /// X.g.resources of its assembly X; assemblies the tests don't reference are not checked.
        /// </summary>
        [Fact]
        public void EveryPackUriResolvesInItsAssembly()
        {
            var baseDir = AppContext.BaseDirectory;
            var keys = new Dictionary<string, HashSet<string>>();
            var missing = new List<string>();
            var files = PartSources("*.*").Where(f => f.Extension is ".cs" or ".xaml");
            foreach (var file in files)
            foreach (Match m in PackUri.Matches(File.ReadAllText(file.FullName)))
            {
                var assembly = m.Groups[1].Value;
                if (!keys.TryGetValue(assembly, out var set))
                {
                    set = keys[assembly] = ReadKeys(Path.Combine(baseDir, assembly + ".dll"));
                }
                var key = Uri.UnescapeDataString(m.Groups[2].Value).ToLowerInvariant();
                if (key.EndsWith(".xaml")) key = key[..^5] + ".baml";
                if (set != null && !set.Contains(key)) missing.Add($"{file.Name}: {m.Value}");
            }

            Assert.True(missing.Count == 0, string.Join(Environment.NewLine, missing.Distinct()));
        }

        /// <summary>
        /// Every brush or colour that the numbered parts take by key through GetResourceObj with no
        /// fallback after it is held by both theme dictionaries.
        /// </summary>
        [Fact]
        public void EveryBrushTheCodeTakesByKeyIsInBothThemes()
        {
            var fetch = new Regex(@"GetResourceObj<(?:System\.Windows\.Media\.)?(?:SolidColorBrush|Brush|Color)>\(""(\w+)""(?:, null)?\)(?!\s*\?)");
            var keys = PartSources("*.cs")
                .SelectMany(f => fetch.Matches(File.ReadAllText(f.FullName)).Select(m => m.Groups[1].Value))
                .ToHashSet();
            Assert.Contains("DangerColor1", keys);
            foreach (var theme in new[] { "Dark", "Light" })
            {
                var xaml = File.ReadAllText(Path.Combine(Root().FullName, "UI.Resource", "Theme", theme + ".xaml"));
                Assert.Empty(keys.Where(k => !xaml.Contains($"x:Key=\"{k}\"")).Select(k => $"{theme}: {k}"));
            }
        }

        /// <summary>The repository root, where Program.sln is, above the tests' output folder.</summary>
        private static DirectoryInfo Root()
        {
            var root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "Program.sln"))) root = root.Parent!;
            return root;
        }

        /// <summary>The numbered parts' files that match the pattern, outside obj and bin.</summary>
        private static IEnumerable<FileInfo> PartSources(string pattern) =>
            Root().GetDirectories().Where(d => Regex.IsMatch(d.Name, @"^\d{3}_"))
                .SelectMany(d => d.EnumerateFiles(pattern, SearchOption.AllDirectories))
                .Where(f => !Regex.IsMatch(f.FullName, @"[\\/](obj|bin)[\\/]"));

        private static HashSet<string> ReadKeys(string dll)
        {
            if (!File.Exists(dll)) return null;
            var assembly = Assembly.LoadFrom(dll);
            using var stream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources");
            var set = new HashSet<string>();
            if (stream == null) return set;
            using var reader = new ResourceReader(stream);
            var entries = reader.GetEnumerator();
            while (entries.MoveNext()) set.Add((string)entries.Key);
            return set;
        }
    }
}
