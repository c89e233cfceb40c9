/*
 * Static logging entry points that produce no output as shown, plus a helper that reports the
 * current process's private memory in bytes.
 */
using System;

namespace RalveDex.DebugUtilities
{
    public class DebugUtils
    {
        public static void WriteLine(string source)
        {
        }

        public static void WriteLine(string source, Exception exception)
        {
        }

        public static void WriteLine(string source, Exception exception, object sourceObject)
        {
            // Any exception thrown by the object's ToString override is caught and discarded, so
            // this overload never throws from it.
            try
            {
                if (sourceObject != null)
                {
                    sourceObject.ToString();
                }
            }
            catch
            {
            }
        }

        public static void WriteLine(Exception exception)
        {
        }

        public static long GetCurrentProcessPrivateMemorySize64()
        {
            var runningProcess  = System.Diagnostics.Process.GetCurrentProcess();
            // PrivateMemorySize64 is in bytes, as a 64-bit value that holds sizes above 2 GB.
            var privateMemory = runningProcess.PrivateMemorySize64;

            return privateMemory;
        }
    }
}
