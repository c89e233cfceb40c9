// Stands in for the dock's MSI extractor (Selnotia.MsiExtractor.exe, a Windows Installer
// administrative unpack). Takes pairs of arguments, package then target folder, and unpacks each
// package in the zip form of stubs/WindowsInstaller, leaving out its IDT tables.
using System.IO;
using System.IO.Compression;

namespace Selnotia.MsiExtractor
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                using (var zip = ZipFile.OpenRead(args[i]))
                {
                    foreach (var entry in zip.Entries)
                    {
                        if (entry.FullName.EndsWith(".idt") || entry.FullName.EndsWith("/")) continue;
                        string target = Path.Combine(args[i + 1], entry.FullName);
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        entry.ExtractToFile(target, true);
                    }
                }
            }
            return 0;
        }
    }
}
