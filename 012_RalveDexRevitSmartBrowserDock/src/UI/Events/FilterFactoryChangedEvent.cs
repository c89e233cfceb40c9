/*
 * Prism event carrying a sequence of IFilterFactory instances typed for FamilyModel; subscribers
 * receive the whole set in one payload.
 */
using System.Collections.Generic;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.Common.DataStructures;
using Prism.Events;

namespace RalveDex.Revit.SmartBrowserDock.UI.Events
{
    public class FilterFactoryChangedEvent
        : PubSubEvent<IEnumerable<IFilterFactory<FamilyModel>>> { }
}
