using System;
using System.IO;
using System.Windows.Forms;

namespace Obvotia
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            //Without a save folder set, copies of the uploads are kept in the one in the user's Documents.
            if (Properties.Settings.Default.saveFileLocation == "")
                Properties.Settings.Default.saveFileLocation = GifMaker.getSaveFolder() + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(Properties.Settings.Default.saveFileLocation);

            Application.Run(new MainForm());
        }
    }
}
