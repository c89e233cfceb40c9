/*
 * Wraps one family model for display: name, path and preview image path, plus an observable
 * collection of TypeModelWrapper built once from the model's types.
 */
using System.Linq;
using System.Collections.ObjectModel;
using RalveDex.Revit.SmartBrowserDock.UI.Base;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Utilities;

namespace RalveDex.Revit.SmartBrowserDock.UI.Wrappers
{
    public class FamilyModelWrapper : ModelWrapper<FamilyModel>
    {
        public FamilyModelWrapper(FamilyModel model) : base(model)
        {
            InitialiseCollections();
        }

        public string FamilyName
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string Path
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }


        public string PNGPath
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public bool IsPNGAvailable
        {
            // Checked against the file system on every read rather than stored, so the value
            // reflects the file as it is at that moment.
            get => InputOutputUtilities.FileExists(PNGPath);
        }

        public ObservableCollection<TypeModelWrapper> Types { get; private set; }

        private void InitialiseCollections()
        {
            Types = new ObservableCollection<TypeModelWrapper>(
              Model.Types.Select(t => new TypeModelWrapper(t)));
        }
    }
}
