/*
 * Prism event that pairs a string and a FamiliesLibraryLocation in one Tuple payload, which
 * subscribers read as Item1 and Item2.
 */
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings;
using Prism.Events;
using System;

namespace RalveDex.Revit.SmartBrowserDock.UI.Events
{
    public class RepositoryDeletedAndSetActiveEvent
        : PubSubEvent<Tuple<string, FamiliesLibraryLocation>> { }
}
