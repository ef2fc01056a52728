using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Obvotia.Properties;
using Xunit;

namespace Obvotia.Tests
{
    public class UploadTests : ProgramTest
    {
        [Fact]
        public void renameCopiesUnderSixteenDigitsAndRecordsOnlyWithAnAccount()
        {
            string file = makeFile("picture.png");
            string list = Path.Combine(Application.StartupPath, "settings.xml");

            Settings.Default.accountEnabled = true;
            Upload.rename(file);
            string name = Upload.getFileName() + ".png";
            Assert.Matches("^[0-9]{16}$", Upload.getFileName());
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(save + name));
            Assert.Contains(name, fileList.Load<List<string>>(list));

            Settings.Default.accountEnabled = false;
            Upload.rename(file);
            Assert.True(File.Exists(save + Upload.getFileName() + ".png"));
            Assert.DoesNotContain(Upload.getFileName() + ".png", fileList.Load<List<string>>(list));
        }

        [Fact]
        public void checkFormatTakesOnlyTheListedExtensionsWithTheirDot()
        {
            foreach (string ext in new[] { ".jpeg", ".jpg", ".gif", ".png", ".apng", ".tiff", ".bmp", ".pdf", ".xcf" })
                Assert.True(Upload.checkFormat(ext), ext);
            foreach (string ext in new[] { ".JPG", "png", ".txt", "" })
                Assert.False(Upload.checkFormat(ext), ext);
        }
    }
}
