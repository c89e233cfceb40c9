/*
 * Turns an installer arguments text file into a key/value map, one token per line. A line starting
 * with "/" is a key, and the line after it is its value unless that line is itself a key. For the
 * lines "/lang", "de", "/quiet" the map becomes lang=de and quiet="". A missing or unreadable
 * file, or a parse error, leaves Parameters empty or partly filled without throwing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dalsara.plus4revitDock18.Utils
{
    public class InstallArgsParser
    {
        internal const string ArgsFileName = "Ac.Products.Installer.Arguments.txt";
        public Dictionary<string, string> Parameters { get => _parameters; set => _parameters = value; }
        private Dictionary<string, string> _parameters = new Dictionary<string, string>();
        public InstallArgsParser(string argsFilePath)
        {
            
            try
            {
                if (File.Exists(argsFilePath))
                {
                    var args = File.ReadAllLines(argsFilePath);
                    ParseParametes(args);
                }

            }
            catch
            {
            }

        }

        /// <summary>
        /// Lines that are not keys and do not follow a key are ignored. A repeated key keeps its
        /// first value.
        /// </summary>
        private void ParseParametes(string[] args)
        {
            try
            {
                for (int i = 0; i < args.Count(); i++)
                {
                    if (IsKey(args[i]))
                    {
                        var key = ParseKey(args[i]);
                        var value = ParseValue(args, i + 1);
                        if (!Parameters.ContainsKey(key))
                        {
                            Parameters.Add(key, value);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private string ParseValue(string[] args, int i)
        {
            try
            {
                // An index past the end, as for a key on the last line, gives an empty value.
                if (args != null && args.Length > 0 && i <= args.Length - 1)
                {
                    if (IsKey(args[i]))
                        return "";
                    else return args[i];
                }

            }
            catch { }
            return "";
        }

        public static bool IsKey(string arg)
        {
            // "/" must be the very first character, so " /lang" with a leading space counts as a
            // value, not a key.
            if (!string.IsNullOrWhiteSpace(arg) && arg.StartsWith("/"))
                return true;
            return false;
        }

        public static string ParseKey(string arg)
        {
            try
            {
                // Removes every slash, not only the leading one: "/a/b" becomes "ab".
                return arg.Replace("/", "");
            }
            catch { }
            return "";
        }

    }
}
