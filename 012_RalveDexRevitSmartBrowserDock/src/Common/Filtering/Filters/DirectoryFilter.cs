/*
 * Tree filter for a directory path. The full path is the value used for equality, the last path
 * segment is the display text, and the super filter is the parent directory until the given root
 * directory is reached.
 */
using System;
using System.IO;
using RalveDex.CollectionExtensions;
using RalveDex.Revit.SmartBrowserDock.Common.DataStructures;

namespace RalveDex.Revit.SmartBrowserDock.Common.Filtering.Filters
{
    public class DirectoryFilter<T> : ITreeFilter<T>
    {
        string _rootDirectory;

        public DirectoryFilter(string directory, string rootDirectory)
        {
            // Rejecting a null path here keeps FilterValue from ever being null.
            if (directory == null)
            {
                throw new ArgumentNullException("directory");
            }

            FilterValue = directory;
            _rootDirectory = rootDirectory;
        }

        public object FilterValue
        {
            get;
            private set;
        }

        public string TextValue
        {
            get { return new DirectoryInfo((string)FilterValue).Name; }
        }

        /// <summary>
        /// For example, with root C:\Lib, C:\Lib\Doors\Wood gives C:\Lib\Doors, that gives C:\Lib,
        /// and C:\Lib gives none. The root is compared to DirectoryInfo.FullName as an exact
        /// string, so it must be written in the same form.
        /// </summary>
        public Maybe<ITreeFilter<T>> GetSuperFilter()
        {
            var file = new DirectoryInfo((string)FilterValue);
            var superDirecotry = Directory.GetParent((string)FilterValue);

            if (superDirecotry != null && _rootDirectory != file.FullName)
            {
                return Maybe<ITreeFilter<T>>.Some(new DirectoryFilter<T>(superDirecotry.FullName, _rootDirectory));
            }

            return Maybe<ITreeFilter<T>>.None();
        }

        public override string ToString()
        {
            return TextValue;
        }
    }
}
