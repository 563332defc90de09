/*
 * Exercises NetworkEngine against a local Python stub server: each test writes files into the
 * served temporary directory, starts the stub, then checks results relative to a second temporary
 * directory that the constructor makes current. Dispose stops the stub, restores the previous
 * working directory and deletes both directories. The getversion tests need no server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using Xunit;

namespace IXVEVO.Vision.Util.Network {

    public class NetworkEngineTests : IDisposable
    {
        private readonly INetwork network = new NetworkEngine();
        private readonly string previous = Directory.GetCurrentDirectory();
        private readonly string local = Directory.CreateTempSubdirectory().FullName;
        private readonly string served = Directory.CreateTempSubdirectory().FullName;
        /// <summary>
        /// Stays null in tests that never call Serve, hence the null-conditional calls in Dispose.
        /// </summary>
        private Process server;

        public NetworkEngineTests() {
            Directory.SetCurrentDirectory(local);
        }

        public void Dispose() {
            server?.Kill();
            server?.WaitForExit();
            Directory.SetCurrentDirectory(previous);
            Directory.Delete(local, true);
            Directory.Delete(served, true);
        }

        private void Serve() {
            string stub = Path.Combine(AppContext.BaseDirectory, "sftp_server.py");
            server = Process.Start("/usr/bin/python3", new[] { stub, served, "<sftp-username>", "<sftp-password>" });
            // Polls port 2222 until a connection succeeds; the filter swallows a refusal only
            // while fewer than 100 retries have passed and the stub has not exited within 100 ms,
            // so a dead stub or about ten seconds of refusals rethrows.
            for (int i = 0; ; i++) {
                try {
                    new TcpClient("127.0.0.1", 2222).Dispose();
                    return;
                } catch (SocketException) when (i < 100 && !server.WaitForExit(100)) {
                }
            }
        }

        [Fact]
        public void CheckForLatestVersionReturnsLastLineAndDeletesLocalCopy() {
            File.WriteAllText(Path.Combine(served, "verfile"), "1.0.0.0.0.0\n2.3.4.5.6.7\n");
            Serve();
            Assert.Equal("2.3.4.5.6.7", network.CheckForLatestVersion("127.0.0.1", ""));
            // The version file fetched into the current directory must be gone afterwards.
            Assert.False(File.Exists("verfile"));
        }

        [Fact]
        public void DownloadLatestPackageFetchesPackageAndVersionFile() {
            byte[] package = { 80, 75, 5, 6, 0, 255 };
            File.WriteAllBytes(Path.Combine(served, "dddwupkg.zip"), package);
            File.WriteAllText(Path.Combine(served, "verfile"), "2.3.4.5.6.7\n");
            Serve();
            Assert.True(network.DownloadLatestPackage("127.0.0.1", ""));
            Assert.Equal(package, File.ReadAllBytes("dddwupkg.zip"));
            Assert.Equal("2.3.4.5.6.7\n", File.ReadAllText("verfile"));
        }

        [Fact]
        public void ServerWithoutFilesGivesEmptyVersionAndFalse() {
            Serve();
            Assert.Equal("", network.CheckForLatestVersion("127.0.0.1", ""));
            Assert.False(network.DownloadLatestPackage("127.0.0.1", ""));
        }

        [Fact]
        public void GetversionParsesSixParts() {
            Assert.Equal(new[] { 2, 3, 4, 5, 6, 7 }, network.getversion("2.3.4.5.6.7"));
        }

        [Fact]
        public void GetversionGivesZerosForShortOrEmptyLineAndNoNumberParts() {
            // Fewer than six parts yields all zeros, while a single non-numeric part becomes zero
            // on its own.
            Assert.Equal(new int[6], network.getversion("2.3.4"));
            Assert.Equal(new int[6], network.getversion(""));
            Assert.Equal(new[] { 2, 0, 4, 5, 6, 7 }, network.getversion("2.x.4.5.6.7"));
        }
    }
}
