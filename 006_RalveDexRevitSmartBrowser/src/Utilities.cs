/*
 * Ends helper processes by process name, with each method killing every running process that has
 * its name. Any exception, such as a process that has already exited, silently stops that method's
 * loop.
 */
using System;
using System.Diagnostics;

namespace RalveDex.Revit.SmartBrowser
{
    public class Utilities
    {
        public static void FamilyBrowserFormShutDown()
        {
            try
            {
                Process[] procs = System.Diagnostics.Process.GetProcessesByName("RalveDex.Revit.SmartBrowserExternal");
                foreach (var pr in procs)
                {
                    pr.Kill();
                }
            }
            catch (Exception) { }
        }

        public static void DWFViewerFormShutDown()
        {
            try
            {
                Process[] procs = System.Diagnostics.Process.GetProcessesByName("RalveDex.Revit.DwfxViewer");
                foreach (var pr in procs)
                {
                    pr.Kill();
                }
            }
            catch (Exception) { }
        }
    }    
}
