/*
 * Declares update operations: reading the remote version line, downloading the package and parsing
 * versions.
 */
namespace IXVEVO.Vision.Util.Network {

    public interface INetwork {
        string CheckForLatestVersion(string address, string appDataPath);
        bool DownloadLatestPackage(string address, string appDataPath);
        int[] getversion(string lastline);
    }
}
