/*
 * Checks FTP settings by uploading testUpload.ico from the startup folder's includes directory,
 * then copying its expected web link to the clipboard and playing a notification sound. Any
 * exception along the way turns into a false result. It also stores the custom FTP address,
 * credentials, website and default flag in application settings.
 */
using System.Net;
using System.IO;
using System.Windows.Forms;

namespace Obvotia {
	class FtpTest {
		public static bool test(string ftpAddress, string username, string password, string webLocation) {

			try {
				var currDir = Application.StartupPath;


				// Path.GetFileName cuts the local path down to testUpload.ico, so the remote path
				// is ftpAddress plus "/testUpload.ico".
				FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpAddress + "/" + Path.GetFileName(currDir + "\\includes\\testUpload.ico"));
				request.Method = WebRequestMethods.Ftp.UploadFile;

				request.Credentials = new NetworkCredential(username, password);
				request.UsePassive = true;
				request.UseBinary = true;
				request.KeepAlive = true;

				FileStream fs = File.OpenRead(currDir + "\\includes\\testUpload.ico");
				byte[] buffer = new byte[fs.Length];
				fs.Read(buffer, 0, buffer.Length);
				fs.Close();

				using (Stream requestStream = request.GetRequestStream())
					requestStream.Write(buffer, 0, buffer.Length);


				// webLocation is joined with no separator, so it needs its own trailing slash.
				Clipboard.SetText(webLocation + "testUpload.ico");

				System.Media.SoundPlayer notif = new System.Media.SoundPlayer(currDir + "\\includes\\notif2.wav");
				notif.Play();

				return true;
			}
			catch {
				// A missing file and a refused login end up the same way, as false.
				return false;
			}
		}

		public static void save(string ftpAddress, string username, string password, string webLocation, bool ftpdefault) {
			Properties.Settings.Default.ftpCustomWebsite = webLocation;
			Properties.Settings.Default.ftpCustomAddress = ftpAddress;
			Properties.Settings.Default.ftpCustomUser = username;
			Properties.Settings.Default.ftpCustomPass = password;
			Properties.Settings.Default.isFtpDefault = ftpdefault;

			// Without Save these values last only for this run.
			Properties.Settings.Default.Save();
		}

		public static void setDefault() {
			// Only the flag changes, and the stored address and credentials stay as they are.
			Properties.Settings.Default.isFtpDefault = true;
			Properties.Settings.Default.Save();
		}
	}
}
