/*
 * Starts a file from disk with Process.Start when it exists; otherwise it shows a localized
 * not-found error that includes the path. Errors from starting the process are swallowed, so
 * callers get no signal of failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Dalsara.plus4revitDock18.Utils
{
    public static class LaunchFileUtils
    {
        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        public static void LaunchExecutableFromDisk(string pathToExecutable)
        {
            try
            {
                if (File.Exists(pathToExecutable))
                {

                    Process.Start(pathToExecutable);
                }
                else
                {
                    // The localized message is formatted with the path as its first placeholder.
                    MessageBoxUtils.ShowErrorMessage(string.Format(Ac.Mui.Localization.GetString("messageFileNotFound", "File:\n{0}\nwas not found"), pathToExecutable));
                }
            }
            catch { }
        }

        /// <summary>
        /// Scans all running processes and returns the first whose StartInfo.FileName equals the
        /// path exactly. It returns null when none matches or when the enumeration throws.
        /// </summary>
        private static Process IsProcessActive(string pathToExecutable)
        {
            try
            {
                var localByName = Process.GetProcesses();
                foreach (var p in localByName)
                {
                    if (p != null && p.StartInfo != null && p.StartInfo.FileName == pathToExecutable)
                    {
                        return p;
                    }
                }
            }
            catch { }
            return null;
        }
    }
}
