/*
 * Fetches update data over SFTP on port 2222, opening a new connection on each call.
 * CheckForLatestVersion returns the last line of the remote version file, and getversion splits
 * such a line into six integers. DownloadLatestPackage copies the package zip and the version file
 * to local disk. Files are opened by relative name, so they are written in the process's current
 * directory.
 */
using Renci.SshNet;
using Renci.SshNet.Sftp;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;

namespace IXVEVO.Vision.Util.Network {

    public class NetworkEngine : INetwork
    {
        private WebClient client = new WebClient();

        /// <summary>
        /// Downloads the version file and returns the endpoint version.
        /// </summary>
        /// <returns>version of the endpoint</returns>
        public string CheckForLatestVersion(string address, string appDataPath) {

            string verfile = "verfile";
            string username = "<sftp-username>";
            string password = "<sftp-password>";

            try {
                using (var sftp = new SftpClient(address, 2222, username, password))
                {
                    sftp.Connect();
                    using (Stream fileStream = File.Create(verfile))
                    {
                        sftp.DownloadFile(verfile, fileStream);
                    }
                }
            } catch (Exception) {
                // File.Create may already have made an empty or partial local copy; deleting it
                // makes the Exists check below return empty.
                File.Delete(verfile);
            }
            if (!System.IO.File.Exists(verfile)) {
                return string.Empty;
            }
            // An empty file gives null from LastOrDefault, so the result becomes an empty string.
            String lastLine = System.IO.File.ReadLines(verfile).LastOrDefault() ?? string.Empty;

            // The local copy is only needed for this read and is removed before returning.
            System.IO.File.Delete(verfile);

            return lastLine;
        }

        /// <summary>
        /// downloads the latest package from repo.
        /// </summary>
        /// <returns>true if download successfull</returns>
        public bool DownloadLatestPackage(string address, string appDataPath) {

            string verfile = "verfile";
            string pkgZip = "dddwupkg.zip";

            string username = "<sftp-username>";
            string password = "<sftp-password>";
            try {
                using (var sftp = new SftpClient(address, 2222, username, password))
                {
                    sftp.Connect();
                    using (Stream fileStream = File.Create(pkgZip))
                    {
                        sftp.DownloadFile(pkgZip, fileStream);
                    }
                    // Unlike CheckForLatestVersion, this copy of the version file stays on disk
                    // after the call.
                    using (Stream fileStream = File.Create(verfile))
                    {
                        sftp.DownloadFile(verfile, fileStream);
                    }
                }
            } catch (Exception) {
                // Any connection or transfer error is reported only as false.
                return false;
            }

            return true;
        }

        /// <summary>
        /// parses the endpoint version into ints.
        /// </summary>
        public int[] getversion(string lastline) {
            // Unfilled slots stay zero, so empty or malformed input yields {0,0,0,0,0,0}.
            int[] versions = new int[6];
            if (lastline.Length > 0) {
                string[] words = lastline.Split('.');

                // Only exactly six dot-separated parts are accepted; "1.2.3" returns all zeros.
                if (words.Count() == 6) {
                    for (int i = 0; i < 6; i++) {
                        // A part that does not parse becomes 0, so "1.x.3.4.5.6" gives
                        // {1,0,3,4,5,6}.
                        int.TryParse(words[i], out versions[i]);
                    }
                }
            }
            return versions;
        }

    }
}
