/*
 * Wraps a FamilyValuesGetterFactory model. ID and the two getter factories pass straight through
 * from the model, while Name and Type go through GetValue and SetValue. A non-null inner search is
 * wrapped once in FamilySearchWrapper, which wraps its own getter factory in turn, so nested
 * searches are wrapped recursively.
 */
using RalveDex.Repository.Data.Factory.Interfaces;
using RalveDex.Revit.SmartBrowserDock.UI.Base;
using System;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Display;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;

namespace RalveDex.Revit.SmartBrowserDock.UI.Wrappers
{
    public class FamilyValuesGetterFactoryWrapper : ModelWrapper<FamilyValuesGetterFactory>
    {
        public FamilyValuesGetterFactoryWrapper(FamilyValuesGetterFactory model) : base(model)
        {
            Initialize();
        }

        public Guid ID => Model.ID;

        public string Name
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public IFactory<IManyFactory<object, FamilyModel>, object> FamilyValueGetterFactory =>
            Model.FamilyValueGetterFactory;

        public FamilySearchWrapper InnerSearch { get; private set; }

        public FamilyValuesGetterFactory.ValueGetterType Type
        {
            get { return GetValue<FamilyValuesGetterFactory.ValueGetterType>(); }
            set { SetValue(value); }
        }

        public IFactory<IManyFactory<object, FamilyTypeModel>, object> TypeValueGetterFactory =>
            Model.TypeValueGetterFactory;


        private void Initialize()
        {
            // InnerSearch stays null when the model has none.
            if (Model.InnerSearch == null)
                return;
            InnerSearch = new FamilySearchWrapper(Model.InnerSearch);
        }


    }
}
