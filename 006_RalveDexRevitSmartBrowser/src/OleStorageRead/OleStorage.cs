// The OleStorage class reads a RFA family file and finds its metadata:
// the Build version and the Thumbnail Image.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Media.Imaging;
using System.Text;
using System.Reflection;
using System.IO;
using System.IO.Packaging;
using Autodesk.Revit.DB;

namespace RalveDex.Revit.SmartBrowser.OleStorageRead
{

    /// <summary>
    /// Opens an RFA file as an OLE compound document through the framework's internal StorageRoot
    /// type and scans its top-level streams. The preview stream's bytes become a thumbnail, and the
    /// BasicFileInfo stream's text fills RevitBuild. When the open yields no root at all, the build
    /// is read instead through the Revit API's BasicFileInfo.Extract, and no image is produced.
    /// </summary>
    public class OleStorage
    {
        /// <summary>
        /// Path given to the constructor; the parameterless constructor leaves it unset, so
        /// construct with a path before calling OpenStructuredStorageFile.
        /// </summary>
        private String fileName;
        /// <summary>
        /// Shared step flag. GetStorageRoot sets it to report whether the root opened, and
        /// ReadStructuredStorageFile both reads it as a guard and sets it afterwards, so its
        /// meaning depends on which step last ran.
        /// </summary>
        private bool IsInitialized = false;
        private byte[] _previewData;

        /// <summary>
        /// Compound-file root, held only while OpenStructuredStorageFile runs; that method closes
        /// it before returning normally.
        /// </summary>
        private StorageInfo StorageRoot { get; set; }

        // Data would be parsed from the Preview stream
        private byte[] PreviewData { get { return this._previewData; } set { this._previewData = value; } }

        // Data would be parsed from the BasicFileInfo stream
        public string RevitBuild = string.Empty;

        public OleStorage() { }

        /// <summary>
        /// Only stores the path; no file is touched until OpenStructuredStorageFile.
        /// </summary>
        public OleStorage(String FileName)
        {
            this.fileName = FileName;
        }

        // find the Ole Strcture
        // 
        public System.Drawing.Image OpenStructuredStorageFile()
        {
            // Any exception escaping the steps below yields a null image instead of propagating.
            try
            {
                IsInitialized = false;
                try
                {
                    // GetStorageRoot sets IsInitialized itself, so the flag tested next reports
                    // whether the compound-file open succeeded.
                    StorageRoot = GetStorageRoot(this.fileName);
                }
                catch (Exception)
                {
                }
                // Open failed: close any root that exists. With no root at all, fall back to
                // Revit's BasicFileInfo to fill RevitBuild, and return no image either way.
                if (!IsInitialized)
                {
                    if (StorageRoot != null)
                    {
                        CloseStorageRoot(StorageRoot);
                    }
                    else
                    {
                        try
                        {
                            BasicFileInfo basicFileInfo = BasicFileInfo.Extract(this.fileName);
                            if (basicFileInfo != null)
                            {
                                if (!string.IsNullOrEmpty(basicFileInfo.SavedInVersion))
                                {
                                    // Prefixes are stripped longest first, so "Autodesk Revit MEP
                                    // 2020" lowercases to "autodesk revit mep 2020" and becomes
                                    // "2020"; stripping "autodesk revit " first would leave "mep
                                    // 2020". Unlike the stream parsing, this result is not cut to
                                    // four characters.
                                    RevitBuild = basicFileInfo.SavedInVersion.Trim().ToLower().Replace("autodesk revit architecture ", "").Replace("autodesk revit structure ", "").Replace("autodesk revit structure ", "").Replace("autodesk revit mep ", "").Replace("autodesk revit ", "");
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    return null;
                }
                // Must be reset because ReadStructuredStorageFile returns at once when the flag is
                // already true, which it is after a successful open; without this reset no stream
                // would be read.
                IsInitialized = false;
                Image img = null;
                ReadStructuredStorageFile();
                // The preview is decoded only when the stream scan left the flag set.
                if (IsInitialized)
                {
                    img = this.GetPreviewAsImage();
                }
                // Closing releases the file that GetStorageRoot opened for reading.
                if (StorageRoot != null) CloseStorageRoot(StorageRoot);
                return img;
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// StorageRoot is internal to the assembly that defines StorageInfo, so its static Open is
        /// called by reflection. It asks for read access while letting other readers share the
        /// file.
        /// </summary>
        private StorageInfo GetStorageRoot(string fileName)
        {
            try
            {
                object obj = InvokeStorageRootMethod(null, "Open", new object[] { fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read });
                StorageInfo storageInfo = (StorageInfo)obj;
                if (storageInfo == null)
                {
                    IsInitialized = false;
                }
                IsInitialized = true;
                return storageInfo;
            }
            catch (Exception)
            {
                // Any failure of the open or the cast leaves the flag false, and the caller gets
                // null.
                IsInitialized = false;
            }
            return null;
        }

        /// <summary>
        /// One helper serves both calls. With a null target, InvokeMember runs a static member
        /// (Open); with a root, it runs an instance member (Close). The binding flags cover public
        /// and non-public members, and throwOnError makes a missing StorageRoot type throw, which
        /// the callers' catches absorb.
        /// </summary>
        private object InvokeStorageRootMethod(StorageInfo storageRoot, string methodName, params object[] methodArgs)
        {
            BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod;
            Type storageRootType = typeof(StorageInfo).Assembly.GetType("System.IO.Packaging.StorageRoot", throwOnError: true, ignoreCase: false);
            object result = storageRootType.InvokeMember(methodName, bindingFlags, null, storageRoot, methodArgs);
            return result;
        }

        private void CloseStorageRoot(StorageInfo storageRoot)
        {
            InvokeStorageRootMethod(storageRoot, "Close");
        }

        /// <summary>
        /// Returns without reading when the flag is already true, so callers reset it first. Stream
        /// names are compared upper-cased, so matching ignores case.
        /// </summary>
        private void ReadStructuredStorageFile()
        {
            if (IsInitialized)
            {
                return;
            }
            try
            {
                // Only the streams directly under the root are listed; nested storages are not
                // searched.
                ReadOnlyCollection<StreamInfo> readOnlyCollection = Array.AsReadOnly(StorageRoot.GetStreams());
                using (IEnumerator<StreamInfo> enumerator = readOnlyCollection.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        StreamInfo current = enumerator.Current;
                        if (current.Name.ToUpper().Equals("REVITPREVIEW4.0"))
                        {
                            // Raw bytes are kept as they are; the PNG inside is located later by
                            // GetPreviewAsImage.
                            this.PreviewData = this.ParsePreviewInfo(current);
                            continue;
                        }
                        // the Build version info 
                        if (current.Name.ToUpper().Equals("BASICFILEINFO"))
                        {
                            // The stream is decoded as UTF-16 and split on the null character (a
                            // one-element char array defaults to '\0'), so each null-separated
                            // text segment is examined in turn.
                            string[] array = OleStorage.ConvertStreamBytesToUnicode(current).Split(new char[1]);
                            foreach (string strVal in array)
                            {
                                bool flag = false;
                                // A segment holding CRLF lines is treated as key: value lines, and
                                // each line goes to ParseDetailInfo until one produces a build.
                                if (strVal.IndexOf("\r\n") >= 0)
                                {
                                    string[] array2 = strVal.Split(new string[]
                                    {
                                "\r\n"
                                    }, StringSplitOptions.None);
                                    string[] array3 = array2;
                                    foreach (string detailInfo in array3)
                                    {
                                        this.ParseDetailInfo(detailInfo);
                                        // ParseDetailInfo clears RevitBuild for every line that is
                                        // not the build line, so a non-empty value here comes from
                                        // the current line and ends the line loop.
                                        if (!string.IsNullOrEmpty(this.RevitBuild))
                                        {
                                            flag = true;
                                            break;
                                        }
                                    }
                                }
                                // && binds tighter than ||. The branch runs when the segment
                                // begins with "autodesk revit" and no build is known yet, or when
                                // a build is known but does not start with "20"; in that second
                                // case the current segment replaces it. Example: segment "Autodesk
                                // Revit 2017 ..." with an empty build gives "2017", while a build
                                // of "2018" skips this branch and the flag ends the scan.
                                if (!string.IsNullOrEmpty(strVal) && strVal.ToLower().Trim().StartsWith("autodesk revit") && string.IsNullOrEmpty(this.RevitBuild) || !string.IsNullOrEmpty(this.RevitBuild) && !this.RevitBuild.StartsWith("20"))
                                {
                                    RevitBuild = strVal.Trim().ToLower().Replace("autodesk revit architecture ", "").Replace("autodesk revit structure ", "").Replace("autodesk revit structure ", "").Replace("autodesk revit mep ", "").Replace("autodesk revit ", "");
                                    // Substring throws when fewer than four characters remain, and
                                    // the outer catch turns that into the end of the scan.
                                    RevitBuild = RevitBuild.Substring(0, 4);
                                    flag = true;
                                    break;
                                }
                                if (flag)
                                {
                                    break;
                                }
                            }

                        }

                    }
                }
            }
            catch (Exception)
            {
                IsInitialized = false;
            }
            IsInitialized = true;
        }

        //  method to converts the unicode bist stream to string
        public static string ConvertStreamBytesToUnicode(StreamInfo streamInfo)
        {

            byte[] buffer = null;
            try
            {
                // The whole stream is read into a buffer sized from its Length, with one Read
                // call.
                using (Stream readStream = streamInfo.GetStream(FileMode.Open, FileAccess.Read))
                {
                    buffer = new byte[readStream.Length];
                    readStream.Read(buffer, 0, buffer.Length);
                    // Encoding.Unicode is UTF-16 little-endian, two bytes per character, so an
                    // 80-byte stream yields 40 characters, null characters included.
                    return System.Text.Encoding.Unicode.GetString(buffer);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally { buffer = null; }
        }

        //Method to parse the detail info of build version metadata
        private void ParseDetailInfo(string detailInfo)
        {
            // Example: "Revit Build: Autodesk Revit 2019 (Build: x64)" splits at the first colon
            // into name "REVITBUILD" and value " Autodesk Revit 2019 (Build: x64)". The prefix
            // stripping and four-character cut then turn the value into "2019".
            detailInfo = detailInfo.Trim();
            int num = detailInfo.IndexOf(":");
            // A line without a colon clears RevitBuild, as does any property other than the build,
            // so the value after a call reflects that line alone.
            if (num < 0)
            {
                this.RevitBuild = string.Empty;
                return;
            }
            string propValue = detailInfo.Substring(detailInfo.IndexOf(":") + 1);
            string propName = detailInfo.Substring(0, detailInfo.IndexOf(":"));
            // Spaces are removed from the name, so "Revit Build" and "RevitBuild" both match.
            propName = propName.Trim().ToUpper().Replace(" ", string.Empty);

            // Characters outside printable ASCII are dropped from both parts before comparison, so
            // a stray control character does not stop the name from matching.
            propName = OleStorage.PurgeUnprintableCharacters(propName);
            propValue = OleStorage.PurgeUnprintableCharacters(propValue);

            if (propName == "REVITBUILD")
            {
                this.RevitBuild = propValue.Trim();
                // If fewer than four characters remain after the prefixes go, Substring throws,
                // and the catch keeps the stripped, lower-cased value uncut.
                try
                {
                    RevitBuild = RevitBuild.Trim().ToLower().Replace("autodesk revit architecture ", "").Replace("autodesk revit structure ", "").Replace("autodesk revit structure ", "").Replace("autodesk revit mep ", "").Replace("autodesk revit ", "");
                    RevitBuild = RevitBuild.Substring(0, 4);
                }
                catch
                { }
            }
            else
            {
                this.RevitBuild = string.Empty;
            }

        }

        /// <summary>
        /// Keeps only codes 32 through 126 (space to tilde). Every other character, accented
        /// letters included, is removed, so an empty or wholly non-ASCII input returns an empty
        /// string.
        /// </summary>
        private static string PurgeUnprintableCharacters(string oldValue)
        {
            StringBuilder stringBuilder = new StringBuilder();
            char[] array = oldValue.ToCharArray();
            foreach (char c in array)
            {
                int num = (int)c;
                if (num >= 32 && num <= 126)
                {
                    stringBuilder.Append(c);
                }
            }
            oldValue = stringBuilder.ToString();
            stringBuilder.Length = 0;
            stringBuilder.Capacity = 0;
            stringBuilder = null;
            return oldValue;
        }

        // Method to parse the Preview Info of preview metadata
        private byte[] ParsePreviewInfo(StreamInfo streamInfo)
        {
            // Same whole-stream read as ConvertStreamBytesToUnicode, but the bytes are returned
            // undecoded.
            byte[] buffer = null;
            try
            {
                using (Stream readStream = streamInfo.GetStream(FileMode.Open, FileAccess.Read))
                {
                    buffer = new byte[readStream.Length];
                    readStream.Read(buffer, 0, buffer.Length);
                    return buffer;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally { buffer = null; }

        }

        // make the bitmap
        private System.Drawing.Image GetPreviewAsImage()
        {
            // Every fallback returns a blank 128 x 128 bitmap, never null. Clone gives the caller
            // a bitmap that survives the using block disposing the original.
            if (PreviewData == null || PreviewData.Length == 0)
            {
                using (Bitmap retBit = new Bitmap(128, 128))
                {
                    return retBit.Clone() as Bitmap;
                }
            }

            int pngStartingOffset = GetPngStartingOffset();

            // Zero is the not-found result of GetPngStartingOffset, so a signature at the very
            // first byte also takes this blank path.
            if (pngStartingOffset == 0)
            {
                using (Bitmap retBit = new Bitmap(128, 128))
                {
                    return retBit.Clone() as Bitmap;
                }
            }

            try
            {
                // The length is the last index minus the offset plus one, that is, everything from
                // the signature to the end. A 5000-byte preview with the signature at 1200 copies
                // 3800 bytes.
                byte[] elemData = new byte[this.PreviewData.GetUpperBound(0) - pngStartingOffset + 1];
                using (System.IO.MemoryStream stream = new System.IO.MemoryStream(this._previewData))
                {
                    stream.Position = pngStartingOffset;
                    stream.Read(elemData, 0, elemData.Length);
                }

                byte[] bufferArray = null;
                if (elemData != null)
                {
                    using (System.IO.MemoryStream stream = new System.IO.MemoryStream(elemData))
                    {
                        // WPF decodes the PNG, and only its first frame is used.
                        PngBitmapDecoder pngBitmapDecoder =
                            new PngBitmapDecoder(stream,
                                BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

                        // The frame is re-encoded as JPEG before System.Drawing loads it; JPEG
                        // keeps no alpha channel, so any transparency is lost.
                        bufferArray = BitSourceToArray(pngBitmapDecoder.Frames[0]);
                    }
                }

                if (bufferArray != null && bufferArray.Length > 0)
                {
                    using (System.IO.MemoryStream stream = new System.IO.MemoryStream(bufferArray))
                    {
                        using (Bitmap bitmap = new Bitmap(stream))
                        {
                            using (Image image = bitmap)
                            {
                                // GDI+ needs its source stream for the life of the bitmap, so a
                                // pixel copy is returned before the stream is disposed.
                                return new Bitmap(image);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            // Reached when decoding throws or yields no bytes.
            using (Bitmap retBit = new Bitmap(128, 128))
            {
                return retBit.Clone() as Bitmap;
            }
        }

        // find the starting offset of the Png data (signature 137 80 78 71 13 10 26 10)
        private int GetPngStartingOffset()
        {

            // State machine over the PNG signature 137 80 78 71 13 10 26 10. iFirstMatchPosition
            // remembers where the current candidate began and iLastMatchValue the last byte
            // matched, so each signature byte is accepted only after its predecessor.
            bool bInFirstMatch = false;
            int iFirstMatchPosition = 0;
            int iLastMatchValue = 0;
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(this._previewData))
            {
                // One byte is read per iteration, so index equals the stream position of iCurVal.
                for (int index = 0; index < this._previewData.Length; index++)
                {
                    int iCurVal = memoryStream.ReadByte();
                    // A 137 always starts a new candidate here, even in the middle of a partial
                    // match.
                    if (iCurVal == 137)
                    {
                        bInFirstMatch = true;
                        iFirstMatchPosition = index;
                        iLastMatchValue = iCurVal;
                    }
                    else if (iCurVal == 80)
                    {
                        if (bInFirstMatch && iLastMatchValue == 137)
                        {
                            iLastMatchValue = iCurVal; // Continue on with the 3rd byte check
                        }
                        else
                        {
                            bInFirstMatch = false; // We got our 2nd byte, but not the first so reset and look for other first bytes
                        }
                    }
                    else if (iCurVal == 78)
                    {
                        if (bInFirstMatch && iLastMatchValue == 80)
                        {
                            iLastMatchValue = iCurVal; // Continue on with the 4th byte check
                        }
                        else
                        {
                            bInFirstMatch = false;
                        }
                    }
                    else if (iCurVal == 71)
                    {
                        if (bInFirstMatch && iLastMatchValue == 78)
                        {
                            iLastMatchValue = iCurVal; // Continue on with the 5th byte check
                        }
                        else
                        {
                            bInFirstMatch = false;
                        }
                    }
                    else if (iCurVal == 13)
                    {
                        if (bInFirstMatch && iLastMatchValue == 71)
                        {
                            iLastMatchValue = iCurVal; // Continue on with the 6th byte check
                        }
                        else
                        {
                            bInFirstMatch = false;
                        }
                    }
                    else if (iCurVal == 10)
                    {
                        // Byte 10 appears twice in the signature: after 26 it completes the match
                        // and returns the start, and after 13 it is the sixth byte.
                        if (bInFirstMatch && iLastMatchValue == 26)
                        {
                            return iFirstMatchPosition;
                        }
                        else if (bInFirstMatch && iLastMatchValue == 13)
                        {
                            iLastMatchValue = iCurVal; // Continue on with the 7th byte check
                        }
                        else
                        {
                            bInFirstMatch = false;
                        }
                    }
                    else if (iCurVal == 26)
                    {
                        if (bInFirstMatch && iLastMatchValue == 10)
                        {
                            iLastMatchValue = iCurVal; // Continue on with the last byte check
                        }
                        else
                        {
                            bInFirstMatch = false;
                        }
                    }
                }
            }
            // No complete signature was found.
            return 0;
        }

        /// <summary>
        /// Encodes the single frame into an in-memory JPEG and returns the bytes, which
        /// GetPreviewAsImage loads into a System.Drawing bitmap.
        /// </summary>
        private byte[] BitSourceToArray(BitmapSource bitmapSource)
        {
            BitmapEncoder encoder = new JpegBitmapEncoder();
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                encoder.Save(stream);
                return stream.ToArray();
            }
        }
    }
}
