/*
 * Lists the types of the current family that pass the most recent type search, as wrappers, and
 * publishes the chosen type to other view models. A FamilyChangedEvent or a SearchEvent stores
 * either the family or the searcher, then runs the stored searcher over the stored family's types.
 * The first result becomes the selection, which publishes a TypeChangedEvent.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Events;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Searching.DTOs;
using RalveDex.Revit.SmartBrowserDock.Common.Searching;
using RalveDex.Revit.SmartBrowserDock.UI.Base;
using RalveDex.Revit.SmartBrowserDock.UI.Events;
using RalveDex.Revit.SmartBrowserDock.UI.Wrappers;

namespace RalveDex.Revit.SmartBrowserDock.UI.ViewModels
{
    /// <summary>
    /// Shows the types of the selected family that pass the last type search, and announces the chosen
    /// type.
    /// </summary>
    public class FamilyTypesViewModel : ViewModelBase
    {
        private readonly IEventAggregator _eventAggregator;
        private FamilyModel _family;
        /// <summary>
        /// It starts as an EmptySearcher so that ChangeFamily has a searcher to call before any
        /// search event arrives.
        /// </summary>
        private ISearcher<FamilyTypeModel> _searcher = new EmptySearcher<FamilyTypeModel>();
        private IEnumerable<TypeModelWrapper> _types = Enumerable.Empty<TypeModelWrapper>();
        private TypeModelWrapper _selectedType;

        public FamilyTypesViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _eventAggregator.GetEvent<FamilyChangedEvent>().Subscribe(ChangeFamily);
            _eventAggregator.GetEvent<SearchEvent<FamilyTypeModel>>().Subscribe(SearchTypes);
        }

        public IEnumerable<TypeModelWrapper> Types
        {
            get => _types;
            set => SetProperty(ref _types, value);
        }

        public TypeModelWrapper SelectedType
        {
            get => _selectedType;
            set
            {
                // There is no equality check, so setting the same type again still raises
                // PropertyChanged and publishes TypeChangedEvent.
                _selectedType = value;
                OnPropertyChanged();
                _eventAggregator.GetEvent<TypeChangedEvent>().Publish(value);
            }
        }

        private void ChangeFamily(FamilyModel family)
        {
            _family = family;
            // A null family counts as having no types. The last searcher is applied again, so
            // switching families keeps the current search.
            ShowTypes(_searcher.Search(family?.Types ?? Enumerable.Empty<FamilyTypeModel>()));
        }

        private void SearchTypes(SearchData<FamilyTypeModel> searchData)
        {
            _searcher = searchData.Searcher;
            ShowTypes(_searcher.Search(_family?.Types ?? Enumerable.Empty<FamilyTypeModel>()));
        }

        private void ShowTypes(IEnumerable<FamilyTypeModel> types)
        {
            // ToList creates the wrappers once. A lazy Select would create new wrappers on every
            // enumeration, and SelectedType would then match none of the items in Types.
            Types = types.Select(t => new TypeModelWrapper(t)).ToList();
            // An empty result selects null, which publishes a null TypeChangedEvent that listeners
            // must handle.
            SelectedType = Types.FirstOrDefault();
        }
    }
}
