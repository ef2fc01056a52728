/*
 * Builds the whole window in code: one flow panel holds a progress bar, a list of results, a
 * GIF-mode box, the FTP fields and a row of buttons, each wired to a lambda through addButton. The
 * tray icon is made here and handed to Upload before any upload can start, and it is disposed when
 * the form closes. A dropped file goes to Upload.uploadImage, and its new name is then read back
 * into the list. A capture either becomes a JPEG frame in GifMaker's folder or a temporary PNG
 * that is passed to Upload.captureDualScreen, depending on GifMaker's mode at that moment.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace Obvotia
{
    //The main window: a file dropped onto it is uploaded, and its buttons set the other jobs going.
    class MainForm : Form
    {
        private NotifyIcon notifyIcon = new NotifyIcon();
        private ProgressBar progressBar = new ProgressBar();
        /// <summary>
        /// Collects uploaded file names and the text results of the FTP test and the update check,
        /// in the order they happen.
        /// </summary>
        private ListBox listBox = new ListBox { Width = 400 };
        private CheckBox gifMode = new CheckBox { Text = "GIF mode" };
        //The custom FTP server: address, user, password and web location, shown as saved.
        private TextBox address = new TextBox { Text = Properties.Settings.Default.ftpCustomAddress };
        private TextBox user = new TextBox { Text = Properties.Settings.Default.ftpCustomUser };
        /// <summary>
        /// Only masks the text on screen; the box is filled from the saved password as it stands.
        /// </summary>
        private TextBox pass = new TextBox { Text = Properties.Settings.Default.ftpCustomPass, UseSystemPasswordChar = true };
        private TextBox website = new TextBox { Text = Properties.Settings.Default.ftpCustomWebsite };
        /// <summary>
        /// Starts from the saved flag, and is written back only by the Save button.
        /// </summary>
        private CheckBox ftpDefault = new CheckBox { Text = "Default host", Checked = Properties.Settings.Default.isFtpDefault };
        private FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill };

        public MainForm()
        {
            Text = "iimger";
            ClientSize = new Size(420, 330);
            AllowDrop = true;
            // The icon is read from the includes folder beside Application.StartupPath, so the
            // window fails to build if that file is absent.
            notifyIcon.Icon = new Icon(Application.StartupPath + @"\includes\testUpload.ico");
            notifyIcon.Visible = true;
            // Registered before any drop or capture can happen, so that Upload's notices appear on
            // this tray icon.
            Upload.setNotify(notifyIcon);
            FormClosed += (s, e) => notifyIcon.Dispose();

            // WinForms raises DragDrop only if DragEnter set an effect other than None; any
            // dragged data is accepted here, not only files.
            DragEnter += (s, e) => e.Effect = DragDropEffects.Copy;
            DragDrop += (s, e) =>
            {
                // Only the first path is used when several files are dropped, and the cast assumes
                // the data is a file drop.
                Upload.uploadImage(((string[])e.Data.GetData(DataFormats.FileDrop))[0], notifyIcon, progressBar);
                // Must run after uploadImage, because getFileName reports the name given by the
                // most recent upload.
                listBox.Items.Add(Upload.getFileName());
            };
            // Capture reads GifMaker.getGif each time it runs, so toggling this affects the next
            // capture, not earlier ones.
            gifMode.CheckedChanged += (s, e) =>
            {
                if (gifMode.Checked)
                    GifMaker.setGifOn();
                else
                    GifMaker.setGifOff();
            };

            Controls.Add(panel);
            // A FlowLayoutPanel places controls in the order they are added, so the order of these
            // calls is the on-screen order.
            panel.Controls.AddRange(new Control[] { progressBar, listBox, gifMode });
            addButton("Capture", capture);
            addButton("Make GIF", GifMaker.setup);
            addButton("Test GIF", GifMaker.testGif);
            panel.Controls.AddRange(new Control[] { address, user, pass, website, ftpDefault });
            // Tests the values typed now, not the saved ones; the bool is turned into "True" or
            // "False" in the message.
            addButton("Test", () => listBox.Items.Add("FTP test passed: " + FtpTest.test(address.Text, user.Text, pass.Text, website.Text)));
            // Per FtpTestTests, saving with the box unchecked sends later uploads and captures to
            // this custom server.
            addButton("Save", () => FtpTest.save(address.Text, user.Text, pass.Text, website.Text, ftpDefault.Checked));
            addButton("Default", FtpTest.setDefault);
            addButton("Check for updates", () =>
            {
                // Per CheckUpdateTests, this is true only when the served version is higher, and
                // getNewVersion then writes its steps into the list.
                if (CheckUpdate.getUpdate())
                    CheckUpdate.getNewVersion(listBox);
                else
                    listBox.Items.Add("No update found.");
            });
        }

        /// <summary>
        /// Wraps a parameterless action as a Click handler; AutoSize makes each button as wide as
        /// its text.
        /// </summary>
        private void addButton(string text, Action click)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += (s, e) => click();
            panel.Controls.Add(button);
        }

        //Captures all screens. In GIF mode the capture becomes the next frame of the GIF, named so that file-name order is capture order.
        private void capture()
        {
            // The virtual screen spans every monitor, and its Location can be negative when a
            // monitor sits left of or above the primary one, so copying starts there and is drawn
            // at the bitmap's origin.
            Rectangle screen = SystemInformation.VirtualScreen;
            using (Bitmap shot = new Bitmap(screen.Width, screen.Height))
            {
                using (Graphics g = Graphics.FromImage(shot))
                    g.CopyFromScreen(screen.Location, Point.Empty, screen.Size);

                if (GifMaker.getGif())
                {
                    string frames = GifMaker.getGifFolder();
                    Directory.CreateDirectory(frames);
                    // The fixed-width year-to-millisecond stamp makes file-name order match
                    // capture order; two captures within the same millisecond write to the same
                    // file.
                    shot.Save(Path.Combine(frames, DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".jpg"), ImageFormat.Jpeg);
                }
                else
                {
                    // Each capture reuses the same temporary path, so it overwrites the previous
                    // one before it is handed to Upload.
                    string file = Path.Combine(Path.GetTempPath(), "capture.png");
                    shot.Save(file, ImageFormat.Png);
                    Upload.captureDualScreen(file, notifyIcon);
                }
            }
        }
    }
}
