/*
 * Runs one Revit add-in command, chosen by the action string, after a licensing launch step,
 * culture and language setup, a license check and app-domain configuration. The caller fills the
 * public fields (uiApp, message, elements, action) and calls Start, then reads Result afterwards.
 * OnModelessStart and OnModelessEnd register and unregister modeless form codes, but only under a
 * network license. ImportDwfx is the one command handled here directly: it places a duct connector
 * on a picked face of a family document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Text;

namespace RalveDex.Revit.SmartBrowser.Core
{
    class Core
    {
        /// <summary>
        /// Outcome read by the caller; StartProtected sets it to Failed before dispatching, so an
        /// action that matches no case reports failure.
        /// </summary>
        public Autodesk.Revit.UI.Result Result;
        public Autodesk.Revit.UI.UIApplication uiApp;
        public string message;
        public Autodesk.Revit.DB.ElementSet elements;
        public string action;
        public string actionParam;

        /// <summary>
        /// Nothing runs directly here: StartWithProtection is handed as a delegate to the licensing
        /// launcher, which decides whether and when to invoke it.
        /// </summary>
        public void Start()
        {
            RalveDex.Revit.Extentions.Licencing.LicencingManager.LaunchProtectedTool(StartWithProtection);
        }

        /// <summary>
        /// Passes this instance, two fixed identifier strings and an empty argument list to the
        /// external execution services. NoInlining keeps the method as its own call frame for those
        /// services.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void StartWithProtection()
        {

            object[] paramList = { };
            Slps.Engine.Execution.Internal.ExecutionServices.ExecuteMethod(this, "35FF8EC69C0C41239598723424621D7A", "E436FBAAAEE48B0E7D143D8C3F6EFD8A", paramList, null, null);
        }

        /// <summary>
        /// Resets the culture before choosing the language, then forces an English decimal format
        /// so that numbers are formatted consistently in the commands that follow.
        /// </summary>
        public void StartProtected()
        {

            Ac.Mui.Utils.Culture.ResetCurrentCultureToOriginal();
            SetLocalization();
            Ac.Mui.Utils.Culture.SetEnglishDecimalNumberFormat();

            // When the license check fails, the method returns before Result is assigned, so the
            // caller sees whatever value Result already held.
            if (!RalveDex.Revit.Extentions.Nlm.Nl.CheckLicence(CurrentPackage.Package, CurrentPackage.InstalledPackage, CurrentComponent.Component, CurrentComponentId.Id))
            {
                return;
            }

            // Registers ExternalCommandInternalFamilyBrowser.EnqueueTask as the executor for
            // modeless tasks under the given name, before any command runs.
            RalveDex.Common.Excecutors.AppDomainBasedStatic.TaskExecutor.SetModellesTaskExecutor(SmartBrowser.ExternalCommands.ExternalCommandInternalFamilyBrowser.EnqueueTask,  "RalveDex.Revit.Extentions.Modeless_Task_Executor");
            // The language set by SetLocalization above feeds the app-domain configuration, so the
            // order of these calls matters.
            RalveDex.Utilities.AppDomainUtils.ConfigAppDomain.InitAppDomain(Ac.Mui.Localization.Language, SmartBrowser.Properties.Resources.ApplicationData_ProductLI, SmartBrowser.Properties.Resources.ApplicationData_SubProductLI, SmartBrowser.Commands.EHelpWeb.GetHelpURL(), CurrentComponent.Component.DisplayName);
            RalveDex.Utilities.AppDomainUtils.ConfigAppDomain.SetComponentName(CurrentComponent.Component.Definition.Name);

            // Set before the global-error check so that an early return there is reported as
            // failure.
            Result = Result.Failed;

            if (RalveDex.Revit.Extentions.Utilities.GlobalErrorHandler.HaveGlobalErrors())
            {
                return;
            }

            RalveDex.Revit.Extentions.Nlm.Nl.ResetTimer(CurrentPackage.Package);

            // Each case forwards uiApp, message and elements to one command and stores its result.
            switch (action)
            {
                case "CommandGeneralConfiguration":

                    Result = SmartBrowser.ExternalCommands.ExternalCommandGeneralConfiguration.ZALTEZAExecute(uiApp, ref message, elements);

                    break;

                case "FamilyBrowser":
                SmartBrowser.ExternalCommands.ExternalCommandFamilyBrowser extFamilyBrowser = new SmartBrowser.ExternalCommands.ExternalCommandFamilyBrowser();
                    Result = extFamilyBrowser.ZALTEZAExecute(uiApp, ref message, elements);

                    break;

                case "InternalFamilyBrowser":

                SmartBrowser.ExternalCommands.ExternalCommandInternalFamilyBrowser   ins = new SmartBrowser.ExternalCommands.ExternalCommandInternalFamilyBrowser();
                    Result = ins.ZALTEZAExecute(uiApp, ref message, elements);
                    break;

                case "ProjectFamilyBrowser":
                    Result = SmartBrowser.ExternalCommands.ExternalCommandProjectFamilyBrowser.ZALTEZAExecute(uiApp, ref message, elements);
                    break;

                case "CommandModifyFamilies":
                    Result = SmartBrowser.ExternalCommands.ExternalCommandModifyFamilies.ModifyFamilies(uiApp, ref message, elements);

                    break;


                case "CommandOpenAndModifyFamilies":
                    Result = SmartBrowser.ExternalCommands.ExternalCommandOpenAndModifyFamilies.ZALTEZAExecute(uiApp, ref message, elements);
                    break;

                case "CommandUpdateFamiliesFromLibraryWithSmartFamilyBrowser":
                SmartBrowser.ExternalCommands.ExternalCommandUpdateFamiliesFromLibrary  l = new SmartBrowser.ExternalCommands.ExternalCommandUpdateFamiliesFromLibrary();
                    Result = l.ZALTEZAExecute(uiApp, ref message, elements);
                            break;

                case "CommandUpdateFamiliesFromModifyForm":
                    Result = SmartBrowser.ExternalCommands.ExternalCommandUpdateFamiliesFromModifyForm.ZALTEZAExecute(uiApp, ref message, elements);

                    break;

                // The upgrade command is shared by families and projects; only the file pattern
                // passed in, "*.rfa" or "*.rvt", differs.
                case "CommandUpgradeFamilies":
                    Result = SmartBrowser.ExternalCommands.ExternalCommandUpgradeFamilies.ZALTEZAExecute(uiApp, ref message, elements, "*.rfa");
                    break;

                case "CommandUpgradeProjects":
                    Result = SmartBrowser.ExternalCommands.ExternalCommandUpgradeFamilies.ZALTEZAExecute(uiApp, ref message, elements, "*.rvt");
                    break;

                case "CommandTransferUnits":
                    Result = SmartBrowser.ExternalCommands.ExternalCommandTransferUnits.ZALTEZAExecute(uiApp, ref message, elements, "*.rfa");
                    break;

                case "UpdateFamily":
                    Result = SmartBrowser.ExternalCommands.ExternalCommandUpdateFamilyWithParameter.ZALTEZAExecute(uiApp, ref message, elements);
                    break;

                case "XMLManager":
                    Result = SmartBrowser.ExternalCommands.ExternalCommandBrowserOptions.ZALTEZAExecute(uiApp, ref message, elements);
                    break;


                case "ExportImageForSell":
                    Result = SmartBrowser.ExternalCommands.ExternalCommandExportImageForSell.ZALTEZAExecute(uiApp, ref message, elements);
                    break;


                case "CommandSubCategoriesDataLoadConfiguration":
                    Result = SmartBrowser.ExternalCommands.ExternalCommandSubCategoriesDataLoadConfiguration.ZALTEZAExecute(uiApp, ref message, elements);
                    break;


                case "CreateSubCategory":
                    Result = SmartBrowser.ExternalCommands.ExternalCommandCreateSubCategory.ZALTEZAExecute(uiApp, ref message, elements);
                    break;


                case "CreateSharedParameters":
                    Result = SmartBrowser.ExternalCommands.ExternalCommandCreateSharedParameters.ZALTEZAExecute(uiApp, ref message, elements);
                    break;


                case "PurgeFamily":
                    Result = SmartBrowser.ExternalCommands.ExternalCommandPurgeFamily.ZALTEZAExecute(uiApp, ref message, elements);

                    break;

                case "CommandExportFamilyToTypeCatalog":
                    Result = SmartBrowser.ExternalCommands.ExternalCommandExportFamilyToTypeCatalog.ZALTEZAExecute(uiApp, ref message, elements);
                    break;

                case "cImportDwfx":
                    Result = ImportDwfx(uiApp, ref message, elements);
                    break;
            }

        }

        /// <summary>
        /// When StartUp.App is set, the language follows the current culture's two-letter code;
        /// otherwise it is derived from the installed package's language setting.
        /// </summary>
        internal static void SetLocalization()
        {
            if (SmartBrowser.Applications.StartUp.App)
            {
                Ac.Mui.Localization.Language = RalveDex.Utilities.RegionUtils.GetCurrentCultureInfoTwoLettersForLanguageSet();
            }
            else
            {
               Ac.Mui.Localization.Language = RalveDex.Utilities.AppDomainUtils.ConfigAppDomain.GetDesiredLanguage(CurrentPackage.InstalledPackage.Language);
            }

        }

        /// <summary>
        /// Only network licenses track modeless forms. If the license type cannot be read, it stays
        /// Unknown and nothing is registered. The outer catch means no error from this step reaches
        /// the form that is opening.
        /// </summary>
        public static void OnModelessStart(string code)
        {

            try
            {
                RalveDex.Revit.NetworkLicense.Classes.LicenseTypeManager.LicenseType lt_type = RalveDex.Revit.NetworkLicense.Classes.LicenseTypeManager.LicenseType.Unknown;
                try
                {
                    lt_type = RalveDex.Revit.NetworkLicense.Classes.LicenseTypeManager.GetLicenseType(CurrentPackage.Package.Parameters.GetValue("LicenseType"));
                }
                catch { }



                if (lt_type == RalveDex.Revit.NetworkLicense.Classes.LicenseTypeManager.LicenseType.Network)
                {
                    RalveDex.Revit.NetworkLicense.Classes.NetworkLicenseManager_Runner.AddModlessForm(code);
                }
            }
            catch { }

        }
        /// <summary>
        /// Counterpart of OnModelessStart. It removes the same code under the same network-license
        /// condition and with the same swallowed errors, so it should receive the code used when
        /// the form was opened.
        /// </summary>
        public static void OnModelessEnd(string code)
        {
            try
            {
                RalveDex.Revit.NetworkLicense.Classes.LicenseTypeManager.LicenseType lt_type = RalveDex.Revit.NetworkLicense.Classes.LicenseTypeManager.LicenseType.Unknown;

                try
                {
                    lt_type = RalveDex.Revit.NetworkLicense.Classes.LicenseTypeManager.GetLicenseType(CurrentPackage.Package.Parameters.GetValue("LicenseType"));
                }
                catch { }


                if (lt_type == RalveDex.Revit.NetworkLicense.Classes.LicenseTypeManager.LicenseType.Network)
                {
                    RalveDex.Revit.NetworkLicense.Classes.NetworkLicenseManager_Runner.RemoveModlessForm(code);
                }
            }
            catch { }
        }

        /// <summary>
        /// Works only in a family document; any other document shows a message and returns
        /// Cancelled. If the user picks no face, the empty transaction is still committed and
        /// Succeeded is returned.
        /// </summary>
        Autodesk.Revit.UI.Result ImportDwfx(Autodesk.Revit.UI.UIApplication uiApp, ref string message, ElementSet elements)
        {
            Autodesk.Revit.DB.Document doc = uiApp.ActiveUIDocument.Document;
            if (!doc.IsFamilyDocument)
            {
                System.Windows.Forms.MessageBox.Show(Ac.Mui.Localization.GetString("message002"), RalveDex.Utilities.AppDomainUtils.ConfigAppDomain.GetComponentDisplayName(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                return Autodesk.Revit.UI.Result.Cancelled;
            }

            Transaction transaction = new Transaction(doc);
            try
            {
                transaction.Start(Ac.Mui.Localization.GetString("cImportDwfx", "Import DWFX"));

                Reference faceReference = RalveDex.ElementUtils.SelectionUtils.PromptUserToSelectAndGetReference(uiApp, ObjectType.Face, "Select face");
                if (faceReference != null)
                {
                    // Creates a rectangular supply-air duct connector on the chosen face. The
                    // returned element is not used further.
                    ConnectorElement conElt = ConnectorElement.CreateDuctConnector(doc, Autodesk.Revit.DB.Mechanical.DuctSystemType.SupplyAir, ConnectorProfileType.Rectangular, faceReference);
                }

                transaction.Commit();
                return Autodesk.Revit.UI.Result.Succeeded;
            }
            catch
            {
                // Any exception, including one from the selection prompt, rolls back a transaction
                // that was started and ends with Cancelled.
                if (transaction != null && transaction.GetStatus() == TransactionStatus.Started)
                {
                    transaction.RollBack();
                }
            }

            return Autodesk.Revit.UI.Result.Cancelled;
        }

    }
}
