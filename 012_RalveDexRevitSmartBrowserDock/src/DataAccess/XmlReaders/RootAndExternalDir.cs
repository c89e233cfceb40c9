/*
 * Pairs a root folder with the external folder read alongside it.
 */
namespace RalveDex.Revit.SmartBrowserDock.DataAccess.XmlReaders
{
	public class RootAndExternalDir
	{
		public string Root
		{
			get;
			set;
		}

		public string External
		{
			get;
			set;
		}
	}
}
