/*
 * Checks FtpTest against the FTP host whose files land under hosts/account/: the login test that
 * uploads the icon, and saving or restoring which server later uploads use.
 */
using System.IO;
using System.Windows.Forms;
using Obvotia.Properties;
using Xunit;

namespace Obvotia.Tests
{
    public class FtpTestTests : ProgramTest
    {
        [Fact]
        public void testUploadsTheIconWithTheRightLoginOnly()
        {
            // Deleted first so that the byte comparison proves this call uploaded the icon.
            File.Delete(hosts + "account/testUpload.ico");
            Assert.True(FtpTest.test("ftp://localhost", "account", "secret", "example.org/i/"));
            Assert.Equal(File.ReadAllBytes(Path.Combine(Application.StartupPath, "includes/testUpload.ico")), File.ReadAllBytes(hosts + "account/testUpload.ico"));

            // A wrong password is expected to make test return false instead of throwing.
            Assert.False(FtpTest.test("ftp://localhost", "account", "wrong", "example.org/i/"));
        }

        [Fact]
        public void saveSendsTheNextUploadToTheCustomServerUntilSetDefault()
        {
            FtpTest.save("ftp://localhost", "account", "secret", "example.org/i/", false);
            Upload.uploadImage(makeFile("picture.png"), new NotifyIcon(), new ProgressBar());

            string name = Upload.getFileName() + ".png";
            Assert.True(File.Exists(hosts + "account/" + name));
            Assert.Equal("http://example.org/i/" + name, Clipboard.GetText());

            Upload.captureDualScreen(makeFile("capture.png"), new NotifyIcon());
            Assert.Equal("http://example.org/i/" + Upload.getFileName() + ".png", Clipboard.GetText());

            // setDefault switches the saved flag back on.
            FtpTest.setDefault();
            Assert.True(Settings.Default.isFtpDefault);
        }
    }
}
