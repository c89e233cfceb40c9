/*
 * Manages one application log file at GlobalConstants.logFile and a separate record of loaded
 * families. Writers append to the log and create it when it is missing. The viewing methods ask
 * the user through a message box, then open the file from a thread-pool worker so the caller is
 * not blocked by the launch. The loaded-families record goes to an application-data file unless
 * the install parameters name a CompanyXmlPath; in that case it is written beside that file. Some
 * methods catch and report or ignore their errors, while the three plain writers let exceptions
 * reach the caller.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Linq;
using System.Diagnostics;
using RalveDex.Revit.SmartBrowser.CgTraderWeb;
using RalveDex.Revit.NetworkLicense.Classes;
using Ac.Products;
using Ac.Mui;
using Ac.Gui.Forms;
using RalveDex.Utilities.AppDomainUtils;
using RalveDex.Utilities;
using Newtonsoft.Json;

namespace RalveDex.Revit.SmartBrowser.LoggerUtilities
{
    public class LoggingUtilities
    {
        
        /// <summary>
        /// Offers to open the log only when it exists; the existence check is repeated after the
        /// dialog because the file can be removed while the user answers.
        /// </summary>
        public static void ViewLogFile()
        {
            if (File.Exists(GlobalConstants.logFile) == true
                && MessageBox.Show(Localization.GetString("messageLogFile"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes
               )
            {
                if (File.Exists(GlobalConstants.logFile) == true)
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(OpenLogFile), GlobalConstants.logFile);
                }
                else
                {
                    MessageBox.Show(Localization.GetString("messageLogFileWasNotCreated"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// Prefixes the message with a timestamp and a blank line and appends it only when the
        /// message has visible text. It then offers to open the log if the file exists.
        /// WriteToLogFile adds its own date line, so the entry carries two timestamps.
        /// </summary>
        public static void ShowCreatedLog(string message)
        {
            string logFileMessage = string.Empty;
            logFileMessage = Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false) + "\r\n\r\n";
            logFileMessage = (logFileMessage += message);
            try
            {
                if (string.IsNullOrWhiteSpace(message) == false)
                    WriteToLogFile(logFileMessage);

                if (File.Exists(GlobalConstants.logFile) == true
                    && MessageBox.Show("During family modifications some errors occured. Do you want to see log file?",
                    CurrentComponent.Component.DisplayName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(OpenLogFile), GlobalConstants.logFile);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show("Log file show error:\n" + exc.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Thread-pool callback, so stateInfo must be the path string. Errors are caught here
        /// because an unhandled exception on a pool thread would end the host process.
        /// </summary>
        private static void OpenLogFile(Object stateInfo)
        {
            try
            {
                Process.Start((string)stateInfo);
            }
            catch (Exception exc)
            {
                MessageBox.Show("Log file show error:\n" + exc.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Opens in append mode, so the file is created on first use and earlier entries are kept;
        /// each entry starts with an empty line and the current date and time.
        /// </summary>
        public static void WriteToLogFile(string logFileMessage)
        {

            using (StreamWriter streamWriter = new StreamWriter(GlobalConstants.logFile, true))
            {
                streamWriter.WriteLine("\r\n" + DateTime.Now.ToString() + "\r\n" + logFileMessage);
            }
        }

        /// <summary>
        /// Records a caught exception as separate lines: a marker, familiesCount, the time,
        /// rfaFilePath and the message.
        /// </summary>
        public static void WriteToLogFile(string logFileMessage, string rfaFilePath, int familiesCount)
        {
            StreamWriter streamWriter = new StreamWriter(GlobalConstants.logFile, true);
            streamWriter.WriteLine("\r\nException Caught\r\n" + familiesCount + "\r\n" + DateTime.Now.ToString() + "\r\n" + rfaFilePath + "\r\n" + logFileMessage + "\r\n");
            streamWriter.Close();
        }

        public static void WriteToLogFileMessage(string logFileMessage, string rfaFilePath)
        {
            StreamWriter streamWriter = new StreamWriter(GlobalConstants.logFile, true);
            streamWriter.WriteLine("\r\n" + DateTime.Now.ToString() + "\r\n" + logFileMessage + "\r\n" + rfaFilePath + "\r\n");
            streamWriter.Close();
        }

        /// <summary>
        /// Appends one localized line naming the timestamp, the machine and the loaded families.
        /// Any failure, including a missing target folder, leaves nothing written and raises
        /// nothing.
        /// </summary>
        public static void WriteEntryOfLoadedFamily(string loadedFamilyNames)
        {
            try
            {
                var machineName = Environment.MachineName;
                var message = string.Format(Localization.GetString("messageLoadedFamily"),
                    Functions.GetTimestampWithHoursAndMinutesS(DateTime.Now, true), 
                    machineName, loadedFamilyNames);

                var filePath = ApplicationData.GetFileName("Log_LoadedFamilies.txt", ApplicationData.FileExistsAction.Create);
                try
                {
                    var installParser = new InstallArgsParser(CurrentPackage.InstalledPackage);
                    if (installParser != null)
                    {
                        // Only the folder of CompanyXmlPath is used and the file name stays the
                        // same; if the parser throws, the application-data path is kept.
                        if (installParser.Parameters != null && installParser.Parameters.Any(x => x != null && x.Key != null && x.Key == "CompanyXmlPath"))
                        {
                            filePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(installParser.Parameters.Find(x => x != null && x.Key == "CompanyXmlPath").Value), "Log_LoadedFamilies.txt");
                        }
                    }
                } catch { }
                
                if (!string.IsNullOrWhiteSpace(filePath) && Directory.Exists(Path.GetDirectoryName(filePath)))
                {
                    using (StreamWriter streamWriter = new StreamWriter(filePath, true))
                    {
                        streamWriter.WriteLine(message);
                    }
                }
            }catch{}
        }

        /// <summary>
        /// Removes the log through InputOutputUtilities when it is present; any error is ignored.
        /// </summary>
        public static void DeleteLogFile()
        {
            try
            {
                if (File.Exists(GlobalConstants.logFile))
                {
                    InputOutputUtilities.DeleteFile(GlobalConstants.logFile);
                }
            }catch{}
            
        }
    }
}
