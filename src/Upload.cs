using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Windows.Forms;
using System.Media;
using System.Drawing;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace Obvotia
{
    class Upload
    {
        /// <summary>
        /// Holds the latest 16-digit name without its extension. Every upload shares this one
        /// field, so a second upload started before the first finishes replaces the name the first
        /// one is still using.
        /// </summary>
        private static string fileName;

        /// <summary>
        /// Reloaded from settings.xml every time a name is generated.
        /// </summary>
        private static List<string> uploads = null;
        /// <summary>
        /// Includes the leading dot, as in ".png". It is set by rename.
        /// </summary>
        private static string fileExt;
        private static string ftpUserName;
        private static string ftpPassword;
        private static string ftpAddress;
        private static string ftpWebsite;
        private static NotifyIcon notify;


        //Generates a random file name and, when an account is enabled, records it in the saved list of uploads.
        public static void getFileNo()
        {
            //Retrieves the current application startup path, which will be used to locate where the XML will be stored.
            string tempPath = Application.StartupPath;


            //Loads the existing content into the list being declared above.
            uploads = fileList.Load<List<string>>(tempPath+@"\settings.xml");

            //This part of the code adds the generated random number into fileName.
            fileName = randomDigits(16);

            // The name goes into the recent-uploads list only when an account is enabled. Without
            // one it is generated but not recorded.
            if (Properties.Settings.Default.accountEnabled){
                //Adds new item to the list
                uploads.Add(fileName + fileExt);

                //Tries to save the list to the XML file; if the file cannot be written, the user is told.
                try
                {
                    // If the save fails, the new entry exists only in memory and is lost on the
                    // next load, because the list is read from the file again on every call.
                    fileList.Save<List<string>>(tempPath + @"\settings.xml", uploads);

                }
                catch (Exception exc){
                    MessageBox.Show("Couldn't save settings.xml, so this upload won't be in recent uploads: " + exc.Message);
                }
            }
        }



        


        //Builds a string of random decimal digits from a cryptographic random source.
        private static string randomDigits(int count)
        {
            char[] digits = new char[count];
            byte[] buffer = new byte[1];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                for (int i = 0; i < count; i++)
                {
                    do
                    {
                        rng.GetBytes(buffer);
                    } while (buffer[0] >= 250);
                    // Values 0 to 249 are 25 full runs of ten, so each digit comes out exactly 25
                    // times in 250 and none is favoured. A byte of 137 gives '7'.
                    digits[i] = (char)('0' + buffer[0] % 10);
                }
            }
            // Sixteen digits give 10^16 possible names, so a clash with an existing file is very
            // unlikely. On a clash, the local copy is still overwritten.
            return new string(digits);
        }

        //This function will copy the image to the save folder under the generated name.
        public static void rename(string location)
        {
            //Retrieves the file extension of the current file being dragged over by the user.
            fileExt = Path.GetExtension(location);

            //Generates the file name of the image we are processing.
            getFileNo();

            //Copies image from location and store in the save folder.
            System.IO.File.Copy(location, Properties.Settings.Default.saveFileLocation+fileName+fileExt, true);
        }

        public static bool checkFormat(string format)
        {
            // The check ignores case and needs the leading dot that Path.GetExtension keeps, so
            // ".JPG" passes and "jpg" returns false.
            format = format.ToLowerInvariant();
            if (format == ".jpeg" || format == ".jpg" || format == ".gif" || format == ".png" || format == ".apng" || format == ".tiff" || format == ".bmp" || format == ".pdf"
                || format == ".xcf")
                return true;
            else
                return false;
        }








        /// <summary>
        /// Handles the uploading process to FTP to the other side. Firstly retrieves needed file details through method rename.
        /// Next, it will retrieve the FTP details from Settings and assign to the variables. Subsequently, it will process upload
        /// file to the FTP server and assign links to the user clipboard for quick sharing. Sound will be played once the 
        /// upload has completed.
        /// </summary>
        /// <param name="fileLocation">Path of file</param>
        /// <param name="notify">Reference to the notify icon widget, used to show the upload status.</param>
        /// <param name="progBar">Progress bar showing the upload progress.</param>
        public static void uploadImage(string fileLocation, NotifyIcon notify,ProgressBar progBar)
        {
            // Progress jumps through fixed steps (5, 10, 30, 70, 90, 100) instead of following the
            // bytes sent.
            progBar.Value = 5;
            //Retrieves application startup path, everything is stored here for the sake of better file management and permission control.
            String appPath = Application.StartupPath;


            //Sets the notify icon to upload mode, which will be changed after upload has been completed.
            notify.Icon = new Icon(appPath + @"\includes\uploading.ico");
            progBar.Value = 10;


            //Check for what account type, which affects how the upload proceeds.
            //Default Service is either no account or an account with its own folder.
            if (Properties.Settings.Default.isFtpDefault)
            {
                if (Properties.Settings.Default.accountEnabled)
                {
                    ftpUserName = Properties.Settings.Default.ftpAccountUser;
                    ftpPassword = Properties.Settings.Default.ftpAccountPass;
                    // The folder is built from ftpUsername while the login uses ftpAccountUser.
                    // The account links below also use ftpUsername, so the folder and the link
                    // path stay matched.
                    ftpAddress = "ftp://imagehost.example/" + Properties.Settings.Default.ftpUsername;
                    ftpWebsite = Properties.Settings.Default.ftpAccountWebsite;
                }
                else if (!Properties.Settings.Default.accountEnabled)
                {
                    ftpUserName = Properties.Settings.Default.ftpCustomDefaultUser;
                    ftpPassword = Properties.Settings.Default.ftpImageDefaultPass;
                    ftpAddress = Properties.Settings.Default.ftpDefaultAddress;
                    ftpWebsite = Properties.Settings.Default.privateURL;
                }
            }
            else
            {
                ftpUserName = Properties.Settings.Default.ftpCustomUser;
                ftpPassword = Properties.Settings.Default.ftpCustomPass;
                ftpAddress = Properties.Settings.Default.ftpCustomAddress;
                ftpWebsite = Properties.Settings.Default.ftpCustomWebsite;
            }


            //Executes commands if file destination is available.
            if (fileLocation != null)
            {
                progBar.Value = 30;
                //Retrieves file information then renames the file, before uploading it.
                rename(fileLocation);

                //Creates an FTP request stored to the web request variable, setting it to store mode.
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpAddress + "/" + Path.GetFileName(Properties.Settings.Default.saveFileLocation + fileName + fileExt));
                request.Method = WebRequestMethods.Ftp.UploadFile;

                //Sends username and password along with the file to be uploaded.
                request.Credentials = new NetworkCredential(ftpUserName, ftpPassword);

                //Reads file and retrieves file information
                progBar.Value = 70;
                // This reads the renamed copy in the save folder, not the file the user picked.
                FileStream sourceStream = File.OpenRead(Properties.Settings.Default.saveFileLocation + fileName + fileExt);
                byte[] fileContents = new byte[sourceStream.Length];
                sourceStream.Read(fileContents, 0, fileContents.Length);
                sourceStream.Close();

                //Sets the transfer options and writes the file to the request stream.
                request.UsePassive = true;
                // Binary mode sends the image bytes unchanged, where ASCII mode could rewrite line
                // endings.
                request.UseBinary = true;
                request.KeepAlive = true;

                using (Stream requestStream = request.GetRequestStream())
                    requestStream.Write(fileContents, 0, fileContents.Length);
                progBar.Value = 90;
                // The FTP upload above has already finished by now, so the public image service is
                // only an extra copy. A rejected format still leaves the file on the FTP host.
                if (Properties.Settings.Default.imgurUpload){
                    if (checkFormat(fileExt)){
                        string imgurLink = Imgur.uploadImgur(Properties.Settings.Default.saveFileLocation + fileName + fileExt).ToString();

                        if (Properties.Settings.Default.openBrowser)
                            System.Diagnostics.Process.Start(imgurLink);

                        if (Properties.Settings.Default.copyLink)
                            Clipboard.SetText(imgurLink);
                    }
                    else
                    {
                        MessageBox.Show("Wrong file format for imgur.com upload, but has been uploaded to imagehost.example instead. Go to recent uploads to find link.");
                    }
                }
                else
                {
                    if (Properties.Settings.Default.openBrowser)
                    {
                        if (!Properties.Settings.Default.isFtpDefault)
                            System.Diagnostics.Process.Start("http://" + ftpWebsite + fileName + fileExt);
                        else if (Properties.Settings.Default.accountEnabled)
                            System.Diagnostics.Process.Start("http://i.imagehost.example/" + Properties.Settings.Default.ftpUsername + "/" + fileName + fileExt);
                        else
                            System.Diagnostics.Process.Start("http://u.imagehost.example/" + fileName + fileExt);
                    }

                    if (Properties.Settings.Default.copyLink)
                    {
                        if (Properties.Settings.Default.accountEnabled)
                            Clipboard.SetText("http://i.imagehost.example/" + Properties.Settings.Default.ftpUsername + "/" + fileName + fileExt);
                        else
                            Clipboard.SetText("http://u.imagehost.example/" + fileName + fileExt);
                    }
                }




                // With a custom FTP server and copyLink on, this puts the custom link on the
                // clipboard, replacing any link copied above. ftpWebsite is joined straight to the
                // name, so it must end with a slash, as in "example.org/i/" giving
                // "example.org/i/0123456789012345.png".
                if (!Properties.Settings.Default.isFtpDefault && Properties.Settings.Default.copyLink)
                    Clipboard.SetText("http://" + ftpWebsite + fileName + fileExt);

                // In this method the sound always plays. captureDualScreen plays it only when
                // playSound is set.
                SoundPlayer snd = new SoundPlayer(appPath + @"\includes\notif2.wav");
                snd.Play();
                // The balloon shows the generated file name with its extension for up to 10000 ms.
                notify.ShowBalloonTip(10000, "Uploaded!", fileName + fileExt, ToolTipIcon.Info);
                notify.Icon = new Icon(appPath + @"\includes\testUpload.ico");

                //Notification balloon tip, which will be triggered upon completion of the upload process. Besides, a notify sound is played for aesthetic purpose.
                progBar.Value = 100;

            }
        }


        /// <summary>
        /// Returns the last generated name without its extension, or null if no name has been
        /// generated yet.
        /// </summary>
        public static string getFileName()
        {
            return fileName;
        }

        //The tray icon that the start hands on, for uploads that are given none, such as a GIF.
        public static void setNotify(NotifyIcon icon)
        {
            notify = icon;
        }

        public static NotifyIcon getNotify()
        {
            return notify;
        }






        //Function responsible for uploading a desktop dual screen capture. 
        public static void captureDualScreen(string fileLocation, NotifyIcon notify)
        {
            //Retrieves application startup path, everything is stored here for the sake of better file management and permission control.
            String appPath = Application.StartupPath;

            //Sets the notify icon to upload mode, which will be changed after upload has been completed.
            notify.Icon = new Icon(appPath + @"\includes\uploading.ico");



            //Check for what account type, which affects how the upload proceeds.
            //Default Service is either no account or an account with its own folder.
            if (Properties.Settings.Default.isFtpDefault)
            {
                if (Properties.Settings.Default.accountEnabled)
                {
                    ftpUserName = Properties.Settings.Default.ftpAccountUser;
                    ftpPassword = Properties.Settings.Default.ftpAccountPass;
                    ftpAddress = "ftp://imagehost.example/" + Properties.Settings.Default.ftpUsername;
                    ftpWebsite = Properties.Settings.Default.ftpAccountWebsite;
                }
                else if (!Properties.Settings.Default.accountEnabled)
                {
                    ftpUserName = Properties.Settings.Default.ftpCustomDefaultUser;
                    ftpPassword = Properties.Settings.Default.ftpImageDefaultPass;
                    ftpAddress = Properties.Settings.Default.ftpDefaultAddress;
                    ftpWebsite = Properties.Settings.Default.privateURL;
                }
            }
            else
            {
                ftpUserName = Properties.Settings.Default.ftpCustomUser;
                ftpPassword = Properties.Settings.Default.ftpCustomPass;
                ftpAddress = Properties.Settings.Default.ftpCustomAddress;
                ftpWebsite = Properties.Settings.Default.ftpCustomWebsite;
            }


            //Executes commands if file destination is available.
            if (fileLocation != null)
            {
                //Retrieves file information then renames the file, before uploading it.
                rename(fileLocation);

                //Creates an FTP request stored to the web request variable, setting it to store mode.
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpAddress + "/" + Path.GetFileName(Properties.Settings.Default.saveFileLocation + fileName + fileExt));
                request.Method = WebRequestMethods.Ftp.UploadFile;

                //Sends username and password along with the file to be uploaded.
                request.Credentials = new NetworkCredential(ftpUserName, ftpPassword);

                //Reads file and retrieves file information
                FileStream sourceStream = File.OpenRead(Properties.Settings.Default.saveFileLocation + fileName + fileExt);
                byte[] fileContents = new byte[sourceStream.Length];
                sourceStream.Read(fileContents, 0, fileContents.Length);
                sourceStream.Close();

                //Sets the transfer options and writes the file to the request stream.
                request.UsePassive = true;
                // Binary mode sends the image bytes unchanged.
                request.UseBinary = true;
                request.KeepAlive = true;

                using (Stream requestStream = request.GetRequestStream())
                    requestStream.Write(fileContents, 0, fileContents.Length);


                if (Properties.Settings.Default.imgurUpload)
                {
                    if (checkFormat(fileExt))
                    {
                        string imgurLink = Imgur.uploadImgur(Properties.Settings.Default.saveFileLocation + fileName + fileExt).ToString();

                        if (Properties.Settings.Default.openBrowser)
                            System.Diagnostics.Process.Start(imgurLink);

                        if (Properties.Settings.Default.copyLink)
                            Clipboard.SetText(imgurLink);
                    }
                    else
                    {
                        MessageBox.Show("Wrong file format for imgur.com upload, but has been uploaded to imagehost.example instead. Go to recent uploads to find link.");
                    }
                }
                else
                {
                    if (Properties.Settings.Default.openBrowser)
                    {
                        if (!Properties.Settings.Default.isFtpDefault)
                            System.Diagnostics.Process.Start("http://" + ftpWebsite + fileName + fileExt);
                        else if (Properties.Settings.Default.accountEnabled)
                            System.Diagnostics.Process.Start("http://i.imagehost.example/" + Properties.Settings.Default.ftpUsername + "/" + fileName + fileExt);
                        else
                            System.Diagnostics.Process.Start("http://u.imagehost.example/" + fileName + fileExt);
                    }

                    if (Properties.Settings.Default.copyLink)
                    {
                        if (Properties.Settings.Default.accountEnabled)
                            Clipboard.SetText("http://i.imagehost.example/" + Properties.Settings.Default.ftpUsername + "/" + fileName + fileExt);
                        else
                            Clipboard.SetText("http://u.imagehost.example/" + fileName + fileExt);
                    }
                }




                // As in uploadImage, a custom FTP server's own link replaces any link copied above.
                if (!Properties.Settings.Default.isFtpDefault && Properties.Settings.Default.copyLink)
                    Clipboard.SetText("http://" + ftpWebsite + fileName + fileExt);

                // Unlike uploadImage, the sound here depends on the playSound setting. This method
                // also has no progress bar to update.
                if (Properties.Settings.Default.playSound)
                {
                    SoundPlayer snd = new SoundPlayer(appPath + @"\includes\notif2.wav");
                    snd.Play();
                }
                notify.ShowBalloonTip(10000, "Uploaded!", fileName + fileExt, ToolTipIcon.Info);
                notify.Icon = new Icon(appPath + @"\includes\testUpload.ico");

                //Notification balloon tip, which will be triggered upon completion of the upload process. Besides, a notify sound is played for aesthetic purpose.
            }
        }
    }
}
