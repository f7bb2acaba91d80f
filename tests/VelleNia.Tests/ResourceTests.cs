using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using VelleNia.Resx;
using Xunit;

namespace VelleNia.Tests
{
    public class ResourceTests
    {
        private static readonly string[] _productPrefixes = { "barracuda", "blackshark", "hammerhead", "kaira", "kraken" };

        [Fact]
        public void EveryStringHasAValueAndEveryProductNameIsItsOwn()
        {
            PropertyInfo[] properties = typeof(StrResource).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string)).ToArray();
            // Pins the string count, so an added or removed resource string fails here until 92 is
            // changed.
            Assert.Equal(92, properties.Length);
            foreach (PropertyInfo property in properties)
            {
                Assert.False(string.IsNullOrEmpty((string)property.GetValue(null)), property.Name);
            }

            // Product names are the strings whose property name starts with a prefix; a value
            // shared by two products fails the distinct check.
            List<string> productNames = properties.Where(p => _productPrefixes.Any(prefix => p.Name.StartsWith(prefix)))
                .Select(p => (string)p.GetValue(null)).ToList();
            Assert.Equal(30, productNames.Count);
            Assert.Equal(productNames.Count, productNames.Distinct().Count());
            Assert.NotEqual(StrResource.close, StrResource.startagain);
            Assert.NotEqual(StrResource.close, StrResource.retry);
        }

        [Fact]
        public void EveryImageThatTheWindowsUseIsAResource()
        {
            string src = Path.Combine(FindRoot(), "src");
            // Scans the source text for "/Images/..." literals up to the next quote, in both .cs
            // and .xaml files.
            List<string> uris = Directory.EnumerateFiles(src, "*.*", SearchOption.AllDirectories)
                .Where(f => f.EndsWith(".cs") || f.EndsWith(".xaml"))
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), "/Images/[^\"]+").Select(m => m.Value))
                .Distinct().ToList();
            Assert.Equal(75, uris.Count);

            HashSet<string> keys = new HashSet<string>();
            using (ResourceReader reader = new ResourceReader(typeof(StrResource).Assembly.GetManifestResourceStream("VelleNia.g.resources")))
            {
                foreach (DictionaryEntry entry in reader)
                {
                    keys.Add((string)entry.Key);
                }
            }

            foreach (string uri in uris)
            {
                Assert.Contains(uri.TrimStart('/').ToLowerInvariant().Replace(" ", "%20"), keys);
            }
        }

        private static string FindRoot()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test output folder to the folder holding src/VelleNia.csproj; if
            // no ancestor has it, Parent becomes null and the loop throws.
            while (!File.Exists(Path.Combine(dir.FullName, "src", "VelleNia.csproj")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }
    }
}
