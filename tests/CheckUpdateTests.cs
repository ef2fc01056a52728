/*
 * Runs CheckUpdate against the files of the update host kept under hosts, checking both the
 * version comparison and the download of the two new executables.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Obvotia.Tests
{
    public class CheckUpdateTests : ProgramTest
    {
        [Fact]
        public void getUpdateIsTrueOnlyForAHigherServedVersion()
        {
            string xml = hosts + "updates/update/update.xml";
            string served = File.ReadAllText(xml);
            try
            {
                Assert.True(CheckUpdate.getUpdate());
                // Lowering the served version turns the same call false; the finally block
                // restores the file so the other tests see the original version.
                File.WriteAllText(xml, served.Replace("1.1.0.0", "0.9.0.0"));
                Assert.False(CheckUpdate.getUpdate());
            }
            finally
            {
                File.WriteAllText(xml, served);
            }
        }

        [Fact]
        public void getNewVersionDownloadsBothFilesAndRemovesTheOldOne()
        {
            // Old downloads are removed first so the byte comparisons prove that this call fetched
            // them, and iimgerOld.exe is planted so that its removal can be checked.
            string includes = Path.Combine(Application.StartupPath, "includes") + "/";
            File.Delete(includes + "iimgerUpdate.exe");
            File.Delete(includes + "updateUpdater.exe");
            File.WriteAllText(includes + "iimgerOld.exe", "old");
            ListBox steps = new ListBox();
            CheckUpdate.getNewVersion(steps);

            Assert.Equal(File.ReadAllBytes(hosts + "updates/update/iimger.exe"), File.ReadAllBytes(includes + "iimgerUpdate.exe"));
            Assert.Equal(File.ReadAllBytes(hosts + "updates/update/Update.exe"), File.ReadAllBytes(includes + "updateUpdater.exe"));
            Assert.False(File.Exists(includes + "iimgerOld.exe"));
            // The download reports seven steps in the list, the last of which is the completion
            // message checked below.
            Assert.Equal(7, steps.Items.Count);
            Assert.Equal("Taking a small break: DONE.", steps.Items[6]);
        }
    }
}
