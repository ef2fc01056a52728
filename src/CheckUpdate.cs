/*
 * Fetches an XML update manifest, reads a version and a download link from it, and compares that
 * version with the running assembly's version to decide whether an update exists. The parsed
 * values live in shared static fields, so checkUpdate must run before anything reads them;
 * getUpdate does this itself. getNewVersion downloads two executables into the includes folder
 * under new names, then calls removeOldFiles, logging progress lines to a ListBox that the caller
 * supplies.
 */
using System;
using System.Windows.Forms;

using System.IO;
using System.Net;

using System.Reflection;
using System.Xml;


namespace Obvotia {
    class CheckUpdate {
        private static string downloadUrl = "";
        private static Version newVersion = null;
        private static string xmlUrl = "https://updates.example/update/update.xml";
        private static XmlTextReader reader = null;

        public static void checkUpdate() {
            try {
                reader = new XmlTextReader(xmlUrl);
                // Ignoring the DTD and clearing the resolver keeps the reader from fetching
                // external definitions while parsing the remote document.
                reader.DtdProcessing = DtdProcessing.Ignore;
                reader.XmlResolver = null;
                reader.MoveToContent();
                string elementName = "";

                // Parsing happens only when the root element is named coolapp; otherwise both
                // fields keep whatever values they already held.
                if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "coolapp")) {
                    // elementName holds the most recently opened element, so each text node is
                    // assigned by the tag before it; for example, a version element containing
                    // 1.2.0 yields Version 1.2.0.
                    while (reader.Read()) {
                        if (reader.NodeType == XmlNodeType.Element)
                            elementName = reader.Name;
                        else {
                            if ((reader.NodeType == XmlNodeType.Text) && (reader.HasValue)) {
                                switch (elementName) {
                                    case "version":
                                        // Malformed version text makes the Version constructor
                                        // throw, which lands in the catch below.
                                        newVersion = new Version(reader.Value);
                                        break;
                                    case "url":
                                        downloadUrl = reader.Value;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception exc) {
                MessageBox.Show("Could not connect to update server, host is being a bitch or you have no internet connection. Also here's some extra info about the error if you care: " + exc.ToString());
            }
            finally {
                // Closing in finally releases the reader whether parsing succeeded or threw.
                if (reader != null)
                    reader.Close();
            }
        }

        public static bool getUpdate() {
            checkUpdate();
            Version applicationVersion = Assembly.GetExecutingAssembly().GetName().Version;

            if (applicationVersion.CompareTo(newVersion) < 0) {
                return true;
            }
            else {
                return false;
            }
        }

        public static void removeOldFiles(ListBox listBox1) {
            listBox1.Items.Add("Configuring path for new update: DONE.");
            string location = Application.StartupPath;
            //Removes the remaining files of the old update (if there is any).
            if (File.Exists(location + "\\includes\\iimgerOld.exe"))
            {
                File.Delete(location + "\\includes\\iimgerOld.exe");
            }
            listBox1.Items.Add("Taking a small break: DONE.");
        }


        public static void getNewVersion(ListBox listBox1) {
            string location = Application.StartupPath;
            //Get the newest version, store it with another filename 
            try
            {
                listBox1.Items.Add("Looking for new update: DONE.");
                listBox1.Items.Add("Downloading new version of iimger.exe: DONE.");
                listBox1.Items.Add("Downloading new version of Update.exe: DONE.");

                string iimgerName = location + "\\includes\\iimgerUpdate.exe";
                string updateName = location + "\\includes\\updateUpdater.exe";
                // The using block disposes the client after both downloads, even if one throws.
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile("https://updates.example/update/iimger.exe", iimgerName);
                    client.DownloadFile("https://updates.example/update/Update.exe", updateName);

                    listBox1.Items.Add("Storing new version of iimger.exe: DONE.");
                    listBox1.Items.Add("Storing new version of Update.exe: DONE.");
                }

                removeOldFiles(listBox1);
            }
            catch { 
                // Any failure, including a write error on the local files, ends here, and progress
                // lines that were already added stay in the list.
                MessageBox.Show("Couldn't find update on updates.example, might wanna check again later");
            }
        }
    }
}
