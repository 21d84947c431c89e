/*
 * Writes two values to an IniFile at a fresh temporary path, reads them back, and checks that a
 * key that was never written reads as an empty string.
 */
using System.IO;
using Ini;
using Xunit;

namespace RenriVex.Tests
{
    public class IniFileTests
    {
        [Fact]
        public void WritesAndReadsValues()
        {
            string path = Path.GetTempFileName();
            // GetTempFileName creates an empty file, so it is deleted first and IniFile starts
            // with no file at all; the finally block removes whatever the writes created.
            File.Delete(path);
            try
            {
                IniFile ini = new IniFile(path);
                ini.IniWriteValue("bot", "name", "Test Bot");
                ini.IniWriteValue("grid", "url", "http://127.0.0.1:9000/");

                Assert.Equal("Test Bot", ini.IniReadValue("bot", "name"));
                Assert.Equal("http://127.0.0.1:9000/", ini.IniReadValue("grid", "url"));
                Assert.Equal("", ini.IniReadValue("bot", "missing"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
