/*
 * Prism event that publishes a sequence of FamilyModel objects to every subscriber of this type.
 */
using System.Collections.Generic;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using Prism.Events;

namespace RalveDex.Revit.SmartBrowserDock.UI.Events
{
    public class FamilyCollectionChangedEvent
        : PubSubEvent<IEnumerable<FamilyModel>> { }
}
