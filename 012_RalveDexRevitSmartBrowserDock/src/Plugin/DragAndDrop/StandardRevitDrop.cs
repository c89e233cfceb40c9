/*
 * Hands the FamilyModel's file path to Revit's own drag and drop, which then handles the dropped
 * file.
 */
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.UI.DragAndDrop;
using Autodesk.Revit.UI;

namespace RalveDex.Revit.SmartBrowserDock.Plugin.DragAndDrop
{
	internal class StandardRevitDrop : IDoDrop
	{
		private IDropHandler _dropHanlder;

		public StandardRevitDrop(IDropHandler dropHanlder)
		{
			_dropHanlder = dropHanlder;
		}

		public void Drop(object parameter)
		{
			// The parameter must be a FamilyModel; the cast throws otherwise.
			FamilyModel familyModel = (FamilyModel)parameter;
			UIApplication.DoDragDrop(new string[1]
			{
				familyModel.Path
			});
		}
	}
}
