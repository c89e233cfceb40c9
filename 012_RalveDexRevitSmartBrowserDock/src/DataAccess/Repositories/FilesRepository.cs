/*
 * Treats the files with one extension in one folder as a store of names, and maps each name to a
 * file through GetFullPath. Save creates an empty file if none exists, and Delete removes the file
 * if it is present. Get(name) returns the full path only when the file exists, and Get() lists the
 * names without folder or extension.
 */
using RalveDex.CollectionExtensions;
using RalveDex.Repository.Repositories.Interfaces;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RalveDex.Revit.SmartBrowserDock.DataAccess.Repositories
{
	public class FilesRepository : IRepositoryWithMaybe<string>, IGetRepositoryWithMaybe<string>
	{
		public string DirectoryPath { get; private set; }

		public string FileExtension { get; private set; }

		public FilesRepository(string directoryPath, string fileExtension)
		{
			DirectoryPath = directoryPath;
			FileExtension = fileExtension;
		}

		public void Delete(string fileName)
		{
			string fullPath = GetFullPath(fileName);
			if (File.Exists(fullPath))
			{
				File.Delete(fullPath);
			}
		}

		public List<string> Get()
		{
			// The extension pattern is matched by the file system; the returned entries are
			// names without the folder and the extension.
			return Directory.GetFiles(DirectoryPath, "*" + FileExtension).Select(filePath => Path.GetFileName(filePath)).Select(name => name.Substring(0, name.Length - FileExtension.Length)).ToList();
		}

		public Maybe<string> Get(string fileName)
		{
			string fullPath = GetFullPath(fileName);
			if (File.Exists(fullPath))
			{
				return Maybe<string>.Some(fullPath);
			}
			return Maybe<string>.None();
		}

		public void Save(string fileName)
		{
			string fullPath = GetFullPath(fileName);
			// Any failure while creating the file is caught and ignored, so Save reports nothing
			// when the file cannot be made.
			try
			{
				if (!File.Exists(fullPath))
				{
					File.Create(fullPath).Dispose();
				}
			}
			catch
			{
			}
		}

		private string GetFullPath(string fileName)
		{
			// The extension is appended rather than combined, so it carries its own dot: folder
			// C:\Lib, name Door and extension .rfa give C:\Lib\Door.rfa.
			return Path.Combine(DirectoryPath, fileName) + FileExtension;
		}
	}
}
