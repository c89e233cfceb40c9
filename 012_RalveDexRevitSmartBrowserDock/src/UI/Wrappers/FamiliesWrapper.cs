/*
 * Wraps a Families model and exposes its Family items as an observable collection of
 * FamilyModelWrapper, built once in the constructor.
 */
using System.Linq;
using System.Collections.ObjectModel;
using RalveDex.Revit.SmartBrowserDock.UI.Base;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;

namespace RalveDex.Revit.SmartBrowserDock.UI.Wrappers
{
    public class FamiliesWrapper : ModelWrapper<Families>
    {
        public FamiliesWrapper(Families model) : base(model)
        {
            InitializeCollections();
        }
        public ObservableCollection<FamilyModelWrapper> FamilyDatas { get; private set; }



        private void InitializeCollections()
        {
            // A snapshot: families added to the model later do not show up in this collection.
            FamilyDatas = new ObservableCollection<FamilyModelWrapper>(
               Model.Family.Select(f => new FamilyModelWrapper(f)));
        }
    }
}
