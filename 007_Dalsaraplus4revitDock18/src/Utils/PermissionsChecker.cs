/*
 * Tests whether the process can write to a folder by creating, writing and deleting a uniquely
 * named text file there. It returns true on success. On failure it returns false and puts the
 * reason in errorMessage, which stays untouched on success. When createIfAbsent is true, a missing
 * folder is created first.
 */
using Ac.Mui;
using System;
using System.IO;

namespace Dalsara.plus4revitDock18.Utils
{
    public static class PermissionsChecker
    {
        public static bool CheckPermissionsInFolder(string path, ref string errorMessage, bool createIfAbsent = true)
        {
            string filename = Guid.NewGuid().ToString() + ".txt";
            // A null path makes Path.Combine throw here, before any try block, so that exception
            // reaches the caller instead of errorMessage.
            string filePath = Path.Combine(path, filename);
            // Keeps drawing GUID names until one is free, so the probe never overwrites an
            // existing file.
            while (File.Exists(filePath))
            {
                filename = Guid.NewGuid().ToString() + ".txt";
                filePath = Path.Combine(path, filename);
            }
            try
            {
                // The & evaluates both operands, but the effect matches &&: the folder is created
                // only when it is missing and createIfAbsent is true.
                if (!Directory.Exists(path) & createIfAbsent) Directory.CreateDirectory(path);
                if (Directory.Exists(path))
                {
                    try
                    {
                        using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
                            using (TextWriter writer = new StreamWriter(fileStream))
                                writer.WriteLine("testing permissions");
                        // A failing delete also counts as a failure, since it is inside the same
                        // try block.
                        File.Delete(filePath);
                    }
                    catch (UnauthorizedAccessException unauthorized)
                    {
                        errorMessage = unauthorized.Message;
                        return false;
                    }
                    catch (Exception x)
                    {
                        errorMessage = x.Message;
                        return false;
                    }
                }
                else
                {
                    // Reached when the folder is missing and createIfAbsent is false; the
                    // localized message is formatted with the path.
                    errorMessage = string.Format(Localization.GetString("messageExpectedDirectoryDoesNotExist"), path);
                    return false;
                }
            }
            catch (Exception x)
            {
                errorMessage = x.Message;
                return false;
            }
            try
            {
                // Cleanup in case the probe file still exists; errors here do not change the true
                // result.
                if (File.Exists(filePath)) File.Delete(filePath);
            }
            catch { }
            return true;
        }
    }
}
