/*
 * Shows the parameters of whichever type was last published through TypeChangedEvent.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Events;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.UI.Base;
using RalveDex.Revit.SmartBrowserDock.UI.Events;
using RalveDex.Revit.SmartBrowserDock.UI.Wrappers;

namespace RalveDex.Revit.SmartBrowserDock.UI.ViewModels
{
    /// <summary>
    /// Shows the parameters of the chosen type.
    /// </summary>
    public class TypeParametersViewModel : ViewModelBase
    {
        private IEnumerable<ParameterModel> _parameters = Enumerable.Empty<ParameterModel>();

        public TypeParametersViewModel(IEventAggregator eventAggregator)
        {
            eventAggregator.GetEvent<TypeChangedEvent>().Subscribe(ChangeType);
        }

        public IEnumerable<ParameterModel> Parameters
        {
            get => _parameters;
            set => SetProperty(ref _parameters, value);
        }

        private void ChangeType(TypeModelWrapper type)
        {
            // A null type, published when a family has no matching types, clears the list.
            Parameters = type?.Parameters ?? Enumerable.Empty<ParameterModel>();
        }
    }
}
