/*
 * Checks that the server admin settings reader creates a missing file, returns what was written to
 * it and throws on any file that fails validation. Each test runs against its own temporary
 * folder, and XMLFilePath gives the file location inside it.
 */
using System;
using System.IO;
using Settings = BRATEVEL.XMLServerAdminSettings.XMLServerAdminSettings;
using Xunit;

namespace BRATEVEL.Tests
{
    public class XMLServerAdminSettingsTests : IDisposable
    {
        /// <summary>
        /// The random name keeps a settings file from one test out of the others.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public XMLServerAdminSettingsTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ReadCreatesTheMissingFileThenReturnsWhatWasWritten()
        {
            Settings settings = new Settings(folder);
            string language = "English";
            bool missing;

            // The folder is empty, so the read reports missing, keeps the English default and
            // leaves a new file at the expected path.
            settings.Read(ref language, out missing);
            Assert.True(missing);
            Assert.Equal("English", language);
            Assert.True(File.Exists(Settings.XMLFilePath(folder)));

            // After Write, the same instance reads the new value back, and missing is now false.
            settings.Write("Deutsch");
            settings.Read(ref language, out missing);
            Assert.False(missing);
            Assert.Equal("Deutsch", language);
        }

        /// <summary>
        /// Each case breaks one check: the root element name, the namespace, an absent FileVersion,
        /// FileVersion 2.0, or an extra element under Settings.
        /// </summary>
        [Theory]
        [InlineData("<Other FileVersion='1.0' xmlns='http://www.vendor.example/LWServerAdminSettings'><Settings><Language>x</Language></Settings></Other>")]
        [InlineData("<LWServerAdminSettings FileVersion='1.0' xmlns='urn:other'><Settings><Language>x</Language></Settings></LWServerAdminSettings>")]
        [InlineData("<LWServerAdminSettings xmlns='http://www.vendor.example/LWServerAdminSettings'><Settings><Language>x</Language></Settings></LWServerAdminSettings>")]
        [InlineData("<LWServerAdminSettings FileVersion='2.0' xmlns='http://www.vendor.example/LWServerAdminSettings'><Settings><Language>x</Language></Settings></LWServerAdminSettings>")]
        [InlineData("<LWServerAdminSettings FileVersion='1.0' xmlns='http://www.vendor.example/LWServerAdminSettings'><Settings><Language>x</Language><Extra/></Settings></LWServerAdminSettings>")]
        public void ReadRejectsAFileThatFailsItsChecks(string xml)
        {
            File.WriteAllText(Settings.XMLFilePath(folder), xml);
            string language = "English";
            bool missing;

            // A failed check throws ArgumentException instead of falling back to the default
            // language.
            Assert.Throws<ArgumentException>(() => new Settings(folder).Read(ref language, out missing));
        }
    }
}
