/*
 * Tests the read-only ini reader against a temp file: comment and blank lines are skipped, a
 * repeated section merges into the first one, only the first '=' splits key from value, and spaces
 * around '=' are dropped. Typed getters return the given default with hasValue false when the
 * entry is missing, empty or unparsable; Reload rereads the file, and a missing file reads as
 * empty.
 */
using System.IO;
using ReadOnlyIniFile;
using Xunit;

namespace CommonModules.Tests
{
    public class ReadOnlyIniFileReaderTests
    {
        [Fact]
        public void ReadsSectionsKeysAndTypedValuesAndReloads()
        {
            // A random name keeps runs from sharing a file; the finally block removes it.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ini");
            File.WriteAllLines(path, new[]
            {
                "; comment",
                "# comment",
                "",
                "[A]",
                "name = first",
                "formula=b=c",
                "flag=true",
                "count=42",
                "[B]",
                "name=second",
                "blank=",
                "word=yes",
                "[A]",
                "late=merged",
            });
            try
            {
                var ini = new ReadOnlyIniFileReader(path);

                Assert.Equal("first", ini.GetAsString("A", "name", out bool hasValue));
                Assert.True(hasValue);
                Assert.Equal("second", ini.GetAsString("B", "name", out _));
                Assert.Equal("merged", ini.GetAsString("A", "late", out _));
                Assert.Equal("b=c", ini.GetAsString("A", "formula", out _));
                Assert.True(ini.HasEntry("B", "blank"));
                // Comment lines are not stored as keys.
                Assert.False(ini.HasEntry("A", "; comment"));
                Assert.False(ini.HasEntry("B", "late"));
                Assert.Equal("none", ini.GetAsString("C", "name", out hasValue, "none"));
                Assert.False(hasValue);

                Assert.True(ini.GetAsBool("A", "flag", out hasValue));
                Assert.True(hasValue);
                Assert.Equal(42, ini.GetAsLong("A", "count", out hasValue));
                Assert.True(hasValue);
                // A missing key, an empty value and text that is neither a boolean nor a number
                // all yield the default with hasValue false.
                foreach (string key in new[] { "missing", "blank", "word" })
                {
                    Assert.True(ini.GetAsBool("B", key, out hasValue, true));
                    Assert.False(hasValue);
                    Assert.Equal(7, ini.GetAsLong("B", key, out hasValue, 7));
                    Assert.False(hasValue);
                }

                File.WriteAllText(path, "[A]\nname=changed\n");
                ini.Reload();
                Assert.Equal("changed", ini.GetAsString("A", "name", out _));
                // Section B is gone after Reload, so it replaces the earlier content rather than
                // merging with it.
                Assert.False(ini.HasEntry("B", "name"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void MissingFileReadsAsEmpty()
        {
            var ini = new ReadOnlyIniFileReader(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));

            // Even empty section and key names find nothing when the file is missing.
            Assert.False(ini.HasEntry("", ""));
            Assert.Equal("d", ini.GetAsString("A", "name", out bool hasValue, "d"));
            Assert.False(hasValue);
        }
    }
}
