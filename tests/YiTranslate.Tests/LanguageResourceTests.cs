/*
 * Collects every resource key the sources read, through FindResource in C# and DynamicResource in
 * XAML. It fails if any language dictionary named in the C# code lacks one, listing each gap as
 * file and key.
 */
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace YiTranslate.Tests
{
    public class LanguageResourceTests
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        static HashSet<string> Keys(string xaml) =>
            XDocument.Load(xaml).Descendants().Select(e => (string)e.Attribute(X + "Key")).Where(k => k != null).ToHashSet();

        /// <summary>
        /// Yields capture group 1 of each regex match in each file under src fitting pattern,
        /// skipping bin and obj build output.
        /// </summary>
        static IEnumerable<string> Found(string src, string pattern, string regex) =>
            Directory.GetFiles(src, pattern, SearchOption.AllDirectories)
                .Where(f => !Regex.IsMatch(f, @"[\\/](bin|obj)[\\/]"))
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), regex).Select(m => m.Groups[1].Value));

        [Fact]
        public void EveryLanguageDictionaryDefinesEveryKeyTheCodeReads()
        {
            // Walks up from the test output folder to the one holding YiTranslate.sln.
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "YiTranslate.sln"))) dir = dir.Parent;
            string src = Path.Combine(dir.FullName, "src");
            // Keys App.xaml defines (styles) are not language strings.
            var appKeys = Keys(Path.Combine(src, "App.xaml"));
            var wanted = Found(src, "*.cs", "FindResource\\(\"([^\"]+)\"\\)")
                .Concat(Found(src, "*.xaml", @"\{DynamicResource (\w+)\}"))
                .Where(k => !appKeys.Contains(k)).ToHashSet();
            var files = Found(src, "*.cs", "\"(language/[^\"]+\\.xaml)\"").Distinct().ToList();
            // One dictionary per interface language, indexed 1 to 19 in InterfaceLanguageTests.
            Assert.Equal(19, files.Count);
            // An empty wanted set would let every dictionary pass, so one known key must have been
            // found.
            Assert.Contains("conn", wanted);
            foreach (var file in files)
            {
                var have = Keys(Path.Combine(src, file));
                Assert.Empty(wanted.Where(k => !have.Contains(k)).Select(k => file + ": " + k));
            }
        }
    }
}
