/*
 * Loads the dropped FamilyModel's file into the given document inside one transaction, then shows
 * a message box.
 */
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Windows;

namespace RalveDex.Revit.SmartBrowserDock.Plugin.DragAndDrop
{
	public class FamilyDropHandler : IDropHandler
	{
		public void Execute(UIDocument document, object data)
		{
			// The data must be a FamilyModel; the cast throws otherwise.
			FamilyModel familyModel = (FamilyModel)data;
			using (Transaction transaction = new Transaction(document.Document, "Load Family"))
			{
				// LoadFamily changes the document, so Revit requires an open transaction around
				// it.
				transaction.Start();
				document.Document.LoadFamily(familyModel.Path);
				transaction.Commit();
			}
			MessageBox.Show("asdsadsa");
		}
	}
}
