/*
 * Lets the user tick filter factories and apply them. Applying publishes the ticked factories,
 * with an EmptyFilterFactory always placed first, through FilterFactoryChangedEvent, then closes
 * the dialog. The list comes from the repository once, at construction.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Events;
using RalveDex.Repository.Repositories.Interfaces;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Filtering.Factories;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.Common.DataStructures;
using RalveDex.Revit.SmartBrowserDock.UI.Base;
using RalveDex.Revit.SmartBrowserDock.UI.Events;
using RalveDex.Revit.SmartBrowserDock.UI.Models.DisplayModels;

namespace RalveDex.Revit.SmartBrowserDock.UI.ViewModels
{
    /// <summary>
    /// The groupings the user ticks, in list order, become the levels of the tree under the one "All"
    /// node, which shows every family.
    /// </summary>
    public class FilterFactoryListViewModel : ViewModelBase
    {
        private readonly IEventAggregator _eventAggregator;

        public FilterFactoryListViewModel(IRepositoryWithMaybe<FilterFactoryDisplayModel> filterFactoryRepository, IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            FilterFactories = filterFactoryRepository.Get();
            ApplyCommand = new RelayCommand(ExecuteApplyCommand);
        }

        public List<FilterFactoryDisplayModel> FilterFactories { get; }

        public RelayCommand ApplyCommand { get; }

        public IEnumerable<IFilterFactory<FamilyModel>> GetSelectedFactories()
        {
            // The EmptyFilterFactory always comes first, so the result is never empty. For
            // example, ticking B and D out of A, B, C, D gives [Empty, B, D] in list order.
            return new IFilterFactory<FamilyModel>[] { new EmptyFilterFactory() }
                .Concat(FilterFactories.Where(f => f.Use).Select(f => f.Factory))
                .ToList();
        }

        private void ExecuteApplyCommand(object parameter)
        {
            // The event is published before CloseView, so subscribers receive the factories while
            // the dialog is still open.
            _eventAggregator.GetEvent<FilterFactoryChangedEvent>().Publish(GetSelectedFactories());
            CloseView(true);
        }
    }
}
