using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using Autodesk.Revit.UI;
using System.Windows;

namespace RalveDex.Revit.SmartBrowserDock.Plugin.DragAndDrop
{
	/// <summary>
	/// Loads the dropped family file into the active document.
	/// </summary>
	public class FamilyDropHandler : IDropHandler
	{
		public void Execute(UIDocument document, object data)
		{
			// The data must be a FamilyModel, otherwise the cast throws.
			FamilyModel familyModel = (FamilyModel)data;
			document.Document.LoadFamily(familyModel.Path);
			MessageBox.Show("asdsadsa");
		}
	}
}
