/*
 * Carries out the dock's family actions by handing each to an async executor, which later calls
 * back with the UIApplication. Only at that point is a FamilyModelManager built for that
 * application through the factory, and the action run on it. Load and LoadType first check for an
 * active document and report an error through the messenger when there is none. Open runs without
 * that check.
 */
using System;
using Autodesk.Revit.UI;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.Common.Executer;
using RalveDex.Revit.SmartBrowserDock.Common.Messaging;
using RalveDex.Revit.SmartBrowserDock.UI.Wrappers;

namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Managers
{
    /// <summary>
    /// Runs each request of the dock on the host's next idle tick, where the API may be called; loading
    /// needs an open document.
    /// </summary>
    public class AsyncFamilyModelManager : IFamilyManager
    {
        private readonly Func<UIApplication, FamilyModelManager> _managerFactory;
        private readonly IAsyncExecutor _asyncExecutor;
        private readonly IMessenger _messenger;

        public AsyncFamilyModelManager(Func<UIApplication, FamilyModelManager> managerFactory, IAsyncExecutor asyncExecutor, IMessenger messenger)
        {
            _managerFactory = managerFactory;
            _asyncExecutor = asyncExecutor;
            _messenger = messenger;
        }

        public void Open(FamilyModel family)
        {
            // A new manager is made on each callback from the UIApplication the executor passes;
            // none is kept between calls.
            _asyncExecutor.Execute(uiApp => _managerFactory(uiApp).Open(family));
        }

        public void Load(FamilyModel family)
        {
            _asyncExecutor.Execute(uiApp => InDocument(uiApp, m => m.Load(family)));
        }

        public void LoadType(FamilyModel family, TypeModelWrapper familyType)
        {
            _asyncExecutor.Execute(uiApp => InDocument(uiApp, m => m.LoadType(family, familyType)));
        }

        private void InDocument(UIApplication uiApp, Action<FamilyModelManager> action)
        {
            // With no active document there is nothing to load into. The error is shown, the
            // manager is never built and the action is skipped.
            if (uiApp.ActiveUIDocument == null)
            {
                _messenger.ShowError("Open a project to load families into.");
                return;
            }

            action(_managerFactory(uiApp));
        }
    }
}
