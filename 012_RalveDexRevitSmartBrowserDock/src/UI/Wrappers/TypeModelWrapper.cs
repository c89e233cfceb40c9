/*
 * Wraps one family type, exposing its name through GetValue and SetValue and its parameters
 * directly.
 */
using System.Collections.Generic;
using RalveDex.Revit.SmartBrowserDock.UI.Base;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;

namespace RalveDex.Revit.SmartBrowserDock.UI.Wrappers
{
    public class TypeModelWrapper : ModelWrapper<FamilyTypeModel>
    {
        public TypeModelWrapper(FamilyTypeModel model) : base(model)
        {
            InitialiseCollections();
        }



        public string Name
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public IEnumerable<ParameterModel> Parameters { get; private set; }
     
        private void InitialiseCollections()
        {
            // The model's parameter sequence is exposed as it is, without wrapping each
            // ParameterModel.
            Parameters = Model.Parameters;
        }
    }
}
