/*
 * Loads families and family types from a model's file path into the active Revit document, or
 * opens the family file as its own document. A whole-family load runs in one transaction and hands
 * the loaded family to the callback given at construction. A type load tries the requested type,
 * then a matching symbol already in the document, then the model's other types. It finally asks
 * Revit to start placement of whichever symbol it obtained.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Linq;
using RalveDex.Revit.SmartBrowser.Applications;
using RalveDex.Revit.SmartBrowser.LoggerUtilities;
using RalveDex.Utilities.AppDomainUtils;
using static Ac.Mui.Localization;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.Common;
using RalveDex.Revit.SmartBrowserDock.Common.Executer;
using RalveDex.Revit.SmartBrowserDock.Common.Messaging;
using RalveDex.Revit.SmartBrowserDock.UI.Wrappers;
using RalveDex.ElementExtentions.FamilyLoaderOptions;

namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Managers
{
    public class FamilyModelManager : IFamilyManager, IManager<FamilyModel, TypeModelWrapper>
    {
        private UIApplication _uiApp;
        private Action<UIDocument, Family> _onFamilyLoaded;
        private readonly IMessenger _messenger;

        public FamilyModelManager(UIApplication uiApp, IMessenger messenger) : this(uiApp, messenger, (d, f) => { })
        {
        }

        public FamilyModelManager(UIApplication uiApp, IMessenger messenger, Action<UIDocument, Family> onFamilyLoaded)
        {
            _uiApp = uiApp;
            _messenger = messenger;
            _onFamilyLoaded = onFamilyLoaded;
        }

        public void Load(FamilyModel family)
        {
            LoadFamily(family);
        }

        public void LoadType(FamilyModel family, TypeModelWrapper familyType)
        {
            LoadFamilyType(family, familyType);
        }

        public void Open(FamilyModel family)
        {
            var path = family.Path;
            _uiApp.OpenAndActivateDocument(path);
        }

		/// <summary>
		/// Runs Document.LoadFamily in a transaction. An exception rolls back, reports an error and
		/// returns before the callback is reached. A committed load that yields a null family is
		/// reported as possibly already loaded, and only a non-null family reaches _onFamilyLoaded.
		/// </summary>
		private void LoadFamily(FamilyModel family)
		{
			string path = family.Path;

			Family lfamily;

			using (var t = new Transaction(_uiApp.ActiveUIDocument.Document))
			{
                t.Start("main");
                try
				{
                    _uiApp.ActiveUIDocument.Document.LoadFamily(path, out lfamily);
                }
                catch (Exception)
                {
                    t.RollBack();
					_messenger.ShowError("Failed to load family.");
					return;
                }
                t.Commit();
			}

            if (lfamily == null)
			{
				_messenger.ShowError("Failed to load family.\nFamily might be already loaded.");
				return;
			}

			_onFamilyLoaded(_uiApp.ActiveUIDocument, lfamily);
		}

		/// <summary>
		/// Makes three attempts to get a FamilySymbol, all under one transaction named after the
		/// component display name. Despite its name, loadNotSuccessful becomes true once a symbol
		/// is in hand, and each later stage runs only while it is still false.
		/// </summary>
		private void LoadFamilyType(FamilyModel family, TypeModelWrapper familyType)
        {

            FamilySymbol symbol = null;

            var transaction = new Transaction(_uiApp.ActiveUIDocument.Document);
	        transaction.Start(ConfigAppDomain.GetComponentDisplayName());
	        try
	        {
		        bool loadNotSuccessful = false;

                // First stage: load the requested type with a do-not-overwrite option. On success
                // the transaction is committed here, so the rollback further down finds nothing
                // started.
                if (_uiApp.ActiveUIDocument.Document.LoadFamilySymbol(family.Path, familyType.Name,
	                new SBFamilyLoadOptionsDoNotOvewrite(), out symbol))
                    if (transaction != null)
                        if (transaction.GetStatus() == TransactionStatus.Started)
		                {
				            transaction.Commit();
                            loadNotSuccessful = true;
                        }
                        
                // Second stage: search the document for an existing FamilySymbol whose trimmed
                // name and trimmed family name match the request. For example, " 900x2100" in
                // family "Door" matches type "900x2100 " of model "Door". Nothing is committed
                // here, and any exception is swallowed so the third stage can still run.
                if (!loadNotSuccessful)
                {
                    try
				    {
					    var fec = new FilteredElementCollector(_uiApp.ActiveUIDocument.Document);
					    var elements = fec.OfClass(typeof(FamilySymbol)).Where(element => element.Name.Trim().Equals(familyType.Name.Trim())).ToList();
					    if (elements != null && elements.Count > 0)
					    {
						    foreach (var element in elements)
						    {
							    if (element is FamilySymbol familySymbol)
							    {
								    if (familySymbol.Family.Name.Trim().Equals(family.FamilyName.Trim()))
								    {
									    symbol = familySymbol;
									    loadNotSuccessful = true;
									    break;
								    }
							    }
						    }
					    }
					    fec?.Dispose();
				    }
				    catch { }
                }

                // Third stage: try each of the model's types in order, skipping those that fail,
                // and commit on the first that loads.
                if (!loadNotSuccessful && family.Types.Count > 0)
                {
                    foreach (var typeModel in family.Types)
                    {
                        if (!_uiApp.ActiveUIDocument.Document.LoadFamilySymbol(family.Path, typeModel.Name, new SBFamilyLoadOptionsDoNotOvewrite(), out symbol))
                            continue;

                        if (transaction != null)
                        {
                            if (transaction.GetStatus() != TransactionStatus.Started)
					            break;

				            transaction.Commit();
                            break;
                        }

                        break;
                    }
                }

		        // Rolls back any stage that left the transaction open. This includes reusing an
		        // existing symbol, which keeps symbol set for placement.
		        if (transaction != null)
		        {
					if (transaction.GetStatus() == TransactionStatus.Started)
				        transaction.RollBack();
		        }
	        }
	        catch
	        {
				if (transaction != null)
				{
					if (transaction.GetStatus() == TransactionStatus.Started)
						transaction.RollBack();
				}
            }

            // A log entry with the family name is written only when a load was committed, so
            // reusing an existing symbol is never logged.
            if (StartUp.OnFamilyLoadWriteToLog && transaction != null)
            {
                if (transaction.GetStatus() == TransactionStatus.Committed)
                {
                    LoggingUtilities.WriteEntryOfLoadedFamily($"{family.FamilyName}{Environment.NewLine}");
				}
            }

	        try
	        {
		        transaction?.Dispose();
	        }
	        catch { }

	        // When any stage produced a symbol, Revit is asked to place it interactively. If that
	        // request throws, a localized message is shown instead.
	        if (symbol != null && _uiApp != null)
            {
                if (_uiApp.Application != null)
                    if (_uiApp.ActiveUIDocument != null)
                    {
                        try
                        {
                            _uiApp.ActiveUIDocument.PostRequestForElementTypePlacement(symbol);
                        }
                        catch
                        {
                            _messenger.ShowError(GetString("messageElementCannotBePlacedByMouse"));
                        }
                    }
            }
        }
    }
}
