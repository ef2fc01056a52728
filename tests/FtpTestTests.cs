using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Obvotia.Tests
{
    public class FtpTestTests : ProgramTest
    {
        [Fact]
        public void testUploadsTheIconWithTheRightLoginOnly()
        {
            File.Delete(hosts + "account/testUpload.ico");
            Assert.True(FtpTest.test("ftp://localhost", "account", "secret", "example.org/i/"));
            Assert.Equal(File.ReadAllBytes(Path.Combine(Application.StartupPath, "includes/testUpload.ico")), File.ReadAllBytes(hosts + "account/testUpload.ico"));

            Assert.False(FtpTest.test("ftp://localhost", "account", "wrong", "example.org/i/"));
        }
    }
}
