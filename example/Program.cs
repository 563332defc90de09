/*
 * Prints the latest version line from the server given as first argument, its parsed numbers, and
 * whether downloading the package succeeded.
 */
using IXVEVO.Vision.Util.Network;
using System;

INetwork network = new NetworkEngine();
string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
string lastLine = network.CheckForLatestVersion(args[0], appDataPath);
Console.WriteLine(lastLine);
Console.WriteLine(string.Join(" ", network.getversion(lastLine)));
Console.WriteLine(network.DownloadLatestPackage(args[0], appDataPath));
