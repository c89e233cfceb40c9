/*
 * Wraps a SearchModel with its criteria text, filter factory and a wrapped value-getter factory.
 * Setting FamilyValueGetterFactory raises PropertyChanged, and a handler attached in the
 * constructor copies the new wrapper's Model back into the SearchModel, keeping model and wrapper
 * in step.
 */
using RalveDex.Revit.SmartBrowserDock.UI.Base;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Searching;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Display;

namespace RalveDex.Revit.SmartBrowserDock.UI.Wrappers
{
    public class FamilySearchWrapper : ModelWrapper<SearchModel>
    {
        private FamilyValuesGetterFactoryWrapper _familyValueGetterFactory;

        public FamilySearchWrapper(SearchModel model) : base(model)
        {
            Initialize();
        }

        public string SearchCriteria
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public SearchFilterFactory SearchFilterFactory
        {
            get { return GetValue<SearchFilterFactory>(); }
            set { SetValue(value); }
        }
        public FamilyValuesGetterFactoryWrapper FamilyValueGetterFactory
        {
            get {return _familyValueGetterFactory; } 
            set { _familyValueGetterFactory = value; OnPropertyChanged(); }
        }







        private void Initialize()
        {
            InitializeComplex();
        }





        private void InitializeComplex()
        {
            // This is assigned before the handler is attached, so the first set raises a
            // notification but writes nothing back to the model, which already holds this factory.
            FamilyValueGetterFactory = new FamilyValuesGetterFactoryWrapper(Model.FamilyValueGetterFactory);

            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(FamilyValueGetterFactory))
                {
                    Model.FamilyValueGetterFactory = FamilyValueGetterFactory.Model;
                }
            };
        }
    }
}
