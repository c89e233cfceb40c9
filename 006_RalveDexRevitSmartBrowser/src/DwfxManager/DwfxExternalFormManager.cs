/*
 * Starts and tracks a separate DWFX viewer executable that sits next to this assembly, and reads a
 * saved on/off flag for it. The launch methods build one command line. Its first quoted argument
 * packs four localized UI strings joined by "+++++", and one quoted argument follows for each DWFX
 * path. The probing methods look up processes by the viewer's name and inspect only the first
 * match. They report whether it runs, whether it has a main window, or that window's handle as a
 * boxed int, and return false or null on any failure. Every method swallows its exceptions, so
 * callers never see a launch or lookup error.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using RalveDex.Revit.SmartBrowser.Properties;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.Utilities.SerializationUtils;
using RalveDex.Utilities.StorageClasses;
using Ac.Mui;
using Ac.Gui.Forms;
using RalveDex.Utilities.AppDomainUtils;

namespace RalveDex.Revit.SmartBrowser.DwfxManager
{
    public class DwfxExternalFormManager
    {
        /// <summary>
        /// Reads the flag from DWFXViewerStatus.xml in the tool's application folder; a missing
        /// file, a result of another type or any deserialization error all yield false.
        /// </summary>
        public static bool GetViewerStatus()
        {
            try
            {
                var value = Serializer.DeserializeFromToolAppFolder(typeof (BooleanValue), "DWFXViewerStatus.xml", Resources.ApplicationData_ProductLI, Resources.ApplicationData_SubProductLI) as BooleanValue;
                if (value != null)
                {
                    return value.Value;
                }
            } catch { }
            return false;
        }

        public static void StartHiddenDwfxViewForm()
        {
            try
            {
                // The four labels become one quoted argument: labels A, B, C and D give
                // "A+++++B+++++C+++++D" inside quotes. No file path follows here, so only the
                // labels are passed.
                var strArg = "\"" + Localization.GetString("DdwfForm") 
                    + "+++++" + Localization.GetString("labelSelectDWFXFile") 
                    + "+++++" + Localization.GetString("labelSelectView") 
                    + "+++++" + Localization.GetString("buttonClose") + "\"";
                var newProcess = new System.Diagnostics.Process();
                string fileLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
                // The viewer path comes from swapping the DLL file name in this assembly's
                // location for the viewer's, so both files must share a folder and keep these
                // exact names.
                fileLocation = fileLocation.Replace("RalveDex.Revit.SmartBrowser.dll", "RalveDex.Revit.DwfxViewer.exe");
                newProcess.StartInfo.FileName = fileLocation;
                newProcess.StartInfo.Arguments = strArg;
                newProcess.StartInfo.CreateNoWindow = true;
                newProcess.StartInfo.UseShellExecute = true;
                newProcess.Start();
            } catch {}
        }

        /// <summary>
        /// Sleeps once for threadSleepTime milliseconds, then makes up to 30 attempts to find a
        /// viewer process. It returns the main window handle as a boxed int as soon as that handle
        /// is positive, and null if no attempt succeeds or any call throws.
        /// </summary>
        public static object GetStartedProcessWithProceseCountCheckLoopHWND(int threadSleepTime)
        {
            try
            {
                int tryCounter = 30;
                Thread.Sleep(threadSleepTime);

                while (tryCounter > 0)
                {
                    tryCounter = tryCounter - 1;
                    var runningProceses = Process.GetProcessesByName("RalveDex.Revit.DwfxViewer");
                    if (runningProceses.Count() > 0)
                    {
                        // Waits until the process's message loop is idle so its main window can
                        // exist before the handle is read; for a process without a GUI this call
                        // throws, which ends the whole loop through the catch.
                        runningProceses[0].WaitForInputIdle();
                        if (runningProceses[0].MainWindowHandle.ToInt32() > 0)
                        {
                            return runningProceses[0].MainWindowHandle.ToInt32();
                        }
                    }
                }
            }
            catch (Exception) { }

            return null;
        }

        /// <summary>
        /// Single quick probe: waits at most 1 ms for idle input and returns the first viewer's
        /// non-zero window handle as a boxed int, otherwise null.
        /// </summary>
        public static object GetStartedProcessHWND()
        {
            try
            {
                var runningProceses = Process.GetProcessesByName("RalveDex.Revit.DwfxViewer");
                if (runningProceses.Count() > 0)
                {
                    runningProceses[0].WaitForInputIdle(1);
                    if (runningProceses[0].MainWindowHandle.ToInt32() != 0)
                    {
                        return runningProceses[0].MainWindowHandle.ToInt32();
                    }
                }
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Launches the viewer for a family and shows a progress indicator during the launch. The
        /// indicator is hidden at the end even if it was already showing on entry, and even if
        /// starting failed.
        /// </summary>
        public static void ShowDwfxViewForm(oFamily SelectedFamily)
        {
            if (Progress.IsShown == false)
                Progress.Show(Localization.GetString("messageBoxCaptionPreparingContent"), true);
            try
            {
                
                var newProcess = new System.Diagnostics.Process();
                string fileLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
                fileLocation = fileLocation.Replace("RalveDex.Revit.SmartBrowser.dll", "RalveDex.Revit.DwfxViewer.exe");
                newProcess.StartInfo.FileName = fileLocation;

                var strArg = "\"" + Localization.GetString("DdwfForm") 
                    + "+++++" + Localization.GetString("labelSelectDWFXFile") 
                    + "+++++" + Localization.GetString("labelSelectView") 
                    + "+++++" + Localization.GetString("buttonClose") + "\"";

                // The main file is oPathDWFX when set. Otherwise, for a family not from the web, a
                // sibling file named oPath plus ".dwfx" is used if it exists. Example: oPath
                // C:\f\door.rfa with an empty oPathDWFX passes C:\f\door.rfa.dwfx.
                if (!string.IsNullOrEmpty(SelectedFamily.oPathDWFX) || (!SelectedFamily.fromWeb && string.IsNullOrEmpty(SelectedFamily.oPathDWFX) && File.Exists(SelectedFamily.oPath + ".dwfx")))
                {
                    if (!string.IsNullOrEmpty(SelectedFamily.oPathDWFX))
                    {
                        strArg += " \"" + SelectedFamily.oPathDWFX + "\"";
                    }
                    else
                    {
                        strArg += " \"" + SelectedFamily.oPath + ".dwfx\"";
                    }
                }
                
                // Each extra path becomes its own quoted argument after the main file, in list
                // order; a null or empty list adds nothing.
                if (SelectedFamily.DWFXFiles != null && SelectedFamily.DWFXFiles.Count > 0)
                {
                    for (int i = 0; i < SelectedFamily.DWFXFiles.Count; i++)
                    {
                        strArg += " \"" + SelectedFamily.DWFXFiles[i] + "\"";
                    }
                }
                newProcess.StartInfo.Arguments = strArg;
                newProcess.StartInfo.CreateNoWindow = true;
                // Unlike StartHiddenDwfxViewForm, the process is started directly rather than
                // through the shell.
                newProcess.StartInfo.UseShellExecute = false;
                newProcess.Start();
                
                
            } catch {}
            if (Progress.IsShown == true)
                Progress.Hide(true);
        }

        /// <summary>
        /// Same launch as the family overload but with a single path; a null or empty path starts
        /// the viewer with the label argument only.
        /// </summary>
        public static void ShowDwfxViewForm(string dwfxPath)
        {
            if (Progress.IsShown == false)
                Progress.Show(Localization.GetString("messageBoxCaptionPreparingContent"), true);
            try
            {

                var newProcess = new System.Diagnostics.Process();
                string fileLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
                fileLocation = fileLocation.Replace("RalveDex.Revit.SmartBrowser.dll", "RalveDex.Revit.DwfxViewer.exe");
                newProcess.StartInfo.FileName = fileLocation;

                var strArg = "\"" + Localization.GetString("DdwfForm")
                    + "+++++" + Localization.GetString("labelSelectDWFXFile")
                    + "+++++" + Localization.GetString("labelSelectView")
                    + "+++++" + Localization.GetString("buttonClose") + "\"";

                if (!string.IsNullOrEmpty(dwfxPath))
                {
                    strArg += " \"" + dwfxPath + "\"";
                }
                
                newProcess.StartInfo.Arguments = strArg;
                newProcess.StartInfo.CreateNoWindow = true;
                newProcess.StartInfo.UseShellExecute = false;
                newProcess.Start();


            }
            catch { }
            if (Progress.IsShown == true)
                Progress.Hide(true);
        }

        /// <summary>
        /// True only when the first viewer process found is still running and already has a
        /// non-zero main window handle.
        /// </summary>
        internal static bool CheckForDwfViewerProcessVisible()
        {
            try
            {
                var runningProceses = Process.GetProcessesByName("RalveDex.Revit.DwfxViewer");
                if (runningProceses.Count() > 0)
                {
                    if (runningProceses[0].HasExited == false)
                    {
                        if (runningProceses[0].MainWindowHandle.ToInt32() != 0)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception) 
            {}

            return false;
        }

        /// <summary>
        /// Like CheckForDwfViewerProcessVisible, but returns the handle as a boxed int when it is
        /// positive, and null otherwise.
        /// </summary>
        internal static object CheckForDwfViewerProcesVisibleAndReturnHWND()
        {
            try
            {
                var runningProceses = Process.GetProcessesByName("RalveDex.Revit.DwfxViewer");
                if (runningProceses.Count() > 0)
                {
                    if (runningProceses[0].HasExited == false)
                    {
                        int hwnd = runningProceses[0].MainWindowHandle.ToInt32();
                        if (hwnd > 0)
                        {
                            return hwnd;
                        }
                    }
                }
            }
            catch (Exception) { }

            return null;
        }

        /// <summary>
        /// True when a viewer process exists and has not exited, whether or not it has a window;
        /// errors such as denied access to the process yield false.
        /// </summary>
        internal static bool CheckForDwfViewerProcess()
        {
            try
            {
                var runningProceses = Process.GetProcessesByName("RalveDex.Revit.DwfxViewer");
                if (runningProceses.Count() > 0)
                {
                    if (runningProceses[0].HasExited == false)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            { }

            return false;
        }
    }
}
