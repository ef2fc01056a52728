/*
 * Tests Upload end to end with the hosts folder standing for the servers: rename's copy and
 * recent-upload list, the accepted extensions, uploads through each of the three host setups,
 * screen captures, and the Imgur path. Each test reads Upload.getFileName after the call, since
 * that name is used for both the saved copy and the uploaded file.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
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
            // settings.xml is the list file that ProgramTest places beside
            // Application.StartupPath.
            string list = Path.Combine(Application.StartupPath, "settings.xml");

            // With an account, rename copies the file into the save folder under a 16-digit name
            // and adds that name to the list; without one, it still copies but does not list it.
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
            // The ".JPG" case shows that the check ignores case, while a bare "png", an unlisted
            // ".txt" and an empty string are all rejected.
            foreach (string ext in new[] { ".jpeg", ".jpg", ".gif", ".png", ".apng", ".tiff", ".bmp", ".pdf", ".xcf", ".JPG" })
                Assert.True(Upload.checkFormat(ext), ext);
            foreach (string ext in new[] { "png", ".txt", "" })
                Assert.False(Upload.checkFormat(ext), ext);
        }

        /// <summary>
        /// Each row maps a host setup to the folder the file must land in and the link prefix: the
        /// custom server when isFtpDefault is false, otherwise the default host, with the account
        /// user's folder when accountEnabled is true and the anonymous folder when it is false.
        /// </summary>
        [Theory]
        [InlineData(false, false, "account/", "http://example.org/i/")]
        [InlineData(true, true, "account/exampleuser/", "http://i.imagehost.example/exampleuser/")]
        [InlineData(true, false, "anonymous/", "http://u.imagehost.example/")]
        public void uploadImageSendsTheFileAndCopiesItsLink(bool isFtpDefault, bool accountEnabled, string folder, string link)
        {
            useHost(isFtpDefault, accountEnabled);
            string file = makeFile("picture.png");
            ProgressBar bar = new ProgressBar();
            Upload.uploadImage(file, new NotifyIcon(), bar);

            string name = Upload.getFileName() + ".png";
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(hosts + folder + name));
            Assert.True(File.Exists(save + name));
            // The bar must end full, and a copy must stay in the save folder next to the uploaded
            // file.
            Assert.Equal(100, bar.Value);
            Assert.Equal(link + name, Clipboard.GetText());
        }

        [Fact]
        public void captureDualScreenSendsTheCaptureAndCopiesItsLink()
        {
            string file = makeFile("capture.png");
            Upload.captureDualScreen(file, new NotifyIcon());

            string name = Upload.getFileName() + ".png";
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(hosts + "anonymous/" + name));
            Assert.Equal("http://u.imagehost.example/" + name, Clipboard.GetText());
        }

        [Fact]
        public void imgurUploadCopiesTheLinkOfTheSecondCopy()
        {
            // With imgurUpload on and the address pointed at a local server, the clipboard link
            // must serve the same bytes as the original file, which the download below checks.
            Settings.Default.imgurUpload = true;
            Settings.Default.imgurAddress = "http://localhost:8300/3/image";
            string file = makeFile("picture.png");
            Upload.uploadImage(file, new NotifyIcon(), new ProgressBar());

            Assert.StartsWith("http://localhost:8300/", Clipboard.GetText());
            using (WebClient client = new WebClient())
                Assert.Equal(File.ReadAllBytes(file), client.DownloadData(Clipboard.GetText()));
        }
    }
}
