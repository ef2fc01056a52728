using System;
using System.IO;
using System.Windows.Forms;
using Obvotia.Properties;
using Xunit;

// Upload's fields, Settings.Default and the clipboard are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obvotia.Tests
{
    // Gives each test its own save folder, and puts settings.xml and includes/ beside
    // Application.StartupPath, which under dotnet test is the test host's folder, not this one.
    public abstract class ProgramTest
    {
        // Where stubs/start-hosts.sh keeps the files of the FTP host and the update host.
        protected const string hosts = "/tmp/obvotia/";
        protected readonly string save = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        protected ProgramTest()
        {
            // Each test starts from the shipped defaults, whatever FtpTest.save stored before.
            Settings.Default.Reset();
            Directory.CreateDirectory(save);
            Settings.Default.saveFileLocation = save;
            string output = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "includes"));
            foreach (string file in new[] { "settings.xml", "includes/uploading.ico", "includes/testUpload.ico", "includes/notif2.wav" })
                if (!File.Exists(Path.Combine(Application.StartupPath, file)))
                    File.Copy(Path.Combine(output, file), Path.Combine(Application.StartupPath, file));
        }

        // The FTP logins that stubs/start-hosts.sh sets up, beside the defaults of the default host;
        // a custom server's links under example.org/i/.
        protected static void useHost(bool isFtpDefault, bool accountEnabled)
        {
            Settings s = Settings.Default;
            s.isFtpDefault = isFtpDefault;
            s.accountEnabled = accountEnabled;
            s.ftpCustomAddress = "ftp://localhost";
            s.ftpCustomUser = s.ftpAccountUser = "account";
            s.ftpCustomPass = s.ftpAccountPass = "secret";
            s.ftpCustomWebsite = "example.org/i/";
            s.ftpUsername = "exampleuser";
        }

        protected string makeFile(string name)
        {
            File.WriteAllBytes(save + name, Guid.NewGuid().ToByteArray());
            return save + name;
        }
    }
}
