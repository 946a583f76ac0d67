/*
 * Checks that MVESettings keeps values in the named file, so that a second instance on the same
 * file reads back what the first one wrote. It also checks that GetInt and GetFlag return the
 * caller's default when a name is missing or its text does not parse. Finally it checks that
 * SettingsIO, with IsIsolatedMode false, saves a dataset to a plain file at Filename and loads it
 * back.
 */
using System;
using System.IO;
using MeetCommon.Schemas;
using MeetCommon.Service;
using Xunit;

namespace MveTests
{
    public class MVESettingsTests
    {
        const string FileName = "MveTests.settings.config";

        [Fact]
        public void AValueSetIsReadBackByANewSettingsOnTheSameFile()
        {
            // A fresh GUID each run means a value left in the file by an earlier run cannot make
            // the assertion pass.
            string value = Guid.NewGuid().ToString();
            new MVESettings(FileName).SetText("UserName", value);
            Assert.Equal(value, new MVESettings(FileName).GetText("UserName"));
        }

        [Fact]
        public void MissingOrUnreadableValuesGiveTheDefault()
        {
            var settings = new MVESettings(FileName);
            // "yes" is not read as a flag, so GetFlag falls back to the default: true with true,
            // false with false.
            settings.SetText("Flag", "yes");
            Assert.Equal(7, settings.GetInt("Missing", 7));
            Assert.True(settings.GetFlag("Missing", true));
            Assert.True(settings.GetFlag("Flag", true));
            Assert.False(settings.GetFlag("Flag", false));
        }

        [Fact]
        public void SettingsIOInFileModeWritesAndLoadsThePlainFile()
        {
            // A unique temp path keeps runs apart, and the finally block removes the file even
            // when an assertion fails.
            string path = Path.Combine(Path.GetTempPath(), "MveTests-" + Guid.NewGuid().ToString("N") + ".config");
            try
            {
                var written = new MVESettingsDataset();
                written.Elements.AddElementsRow("Volume", "11");
                Assert.True(new SettingsIO(written) { IsIsolatedMode = false, Filename = path }.Save());
                Assert.True(File.Exists(path));

                var read = new MVESettingsDataset();
                new SettingsIO(read) { IsIsolatedMode = false, Filename = path }.Load();
                Assert.Equal("11", read.Elements.FindByName("Volume").Value);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
