/*
 * Reads an XML file of Family elements into pairs of root folder and external folder. Deserialize
 * wraps ReadXml and returns null, not an empty list, on any exception, such as a missing or
 * malformed file. For each Family, ReadXml takes RootFolder as the root. The external folder is
 * the folder of PNGPath, or of DWFXPath when PNGPath is blank. Only entries whose root folder
 * exists are kept, and repeated pairs are dropped.
 */
using RalveDex.Utilities;
using RalveDex.Utilities.XMLUtils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace RalveDex.Revit.SmartBrowserDock.DataAccess.XmlReaders
{
	public class XmlRootAndExternalFoldersReader
	{
		private string _fullPath;

		public XmlRootAndExternalFoldersReader(string fullPath)
		{
			_fullPath = fullPath;
		}

		public List<RootAndExternalDir> Deserialize()
		{
			List<RootAndExternalDir> result = new List<RootAndExternalDir>();
			try
			{
				result = ReadXml(_fullPath);
			}
			catch (Exception)
			{
				return null;
			}
			return result;
		}

		private List<RootAndExternalDir> ReadXml(string fullPath)
		{
			List<RootAndExternalDir> list = new List<RootAndExternalDir>();
			using (Stream input = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				using (XmlReader xmlReader = XmlReader.Create(input))
				{
					xmlReader.MoveToContent();
					while (xmlReader.ReadToFollowing("Family"))
					{
						try
						{
							// A Family whose values cannot be read is skipped, and the loop goes
							// on with the next one.
							string text = xmlReader.ReadToFollowingAndGetValue("RootFolder");
							string text2 = xmlReader.ReadToFollowingAndGetValue("PNGPath");
							string text3 = xmlReader.ReadToFollowingAndGetValue("DWFXPath");
							if (string.IsNullOrWhiteSpace(text2))
							{
								text2 = text3;
							}
							list.Add(new RootAndExternalDir
							{
								Root = text,
								External = Path.GetDirectoryName(text2)
							});
						}
						catch
						{
						}
					}
				}
			}
			// Grouping on the anonymous Root and External pair keeps the first entry for each
			// distinct combination.
			return list.Where(p => p.Root != null && InputOutputUtilities.DirectoryExists(p.Root))
				.GroupBy(p => new
				{
					Root = p.Root,
					External = p.External
				})
				.Select(grp => grp.First())
				.ToList();
		}

		private string GetStarting()
		{
			return "<?xml version=\"1.0\" ?>";
		}

		private string GetStartingNode(string elementName)
		{
			return $"<{elementName} >";
		}

		private string GetEndingNode(string elementName)
		{
			return $"</{elementName} >";
		}
	}
}
