/*
 * Lets the user create shared parameters through SharedParameterCreationManagerForm inside one
 * Revit transaction on the active document. In a project document the user first picks categories
 * that allow parameter binding, and an empty or cancelled pick ends the command. A family document
 * skips the pick and passes null categories to the form. The transaction is committed when the
 * form returns OK and rolled back on any other result or on an exception.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Revit.Extentions;
using RalveDex.Revit.Extentions.BID;
using RalveDex.Revit.SmartBrowser.SharedParameterCreationManager;
using RalveDex.Utilities.AppDomainUtils;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RalveDex.Revit.SmartBrowser.ExternalCommands
{
    public class ExternalCommandCreateSharedParameters
    {
        /// <summary>
        /// Creates the shared parameters.
        /// </summary>
        /// <param name="uiApp">The UI application.</param>
        /// <param name="message">The message.</param>
        /// <param name="elements">The elements.</param>
        /// <returns></returns>
        internal static Result ZALTEZAExecute(UIApplication uiApp, ref string message, ElementSet elements)
        {
            var activeDocument = uiApp.ActiveUIDocument.Document;
            var forActiveDocument = uiApp.ActiveUIDocument.Document;
          
            // Stays null for family documents and when the category prompt is cancelled. The check
            // below treats null and an empty list alike.
            List<Category> selectedCategories = null;
            if (!forActiveDocument.IsFamilyDocument)
            {
                // Select only the categories that can store element parameters.
                var modifyCategories = new ModifyElementsCategories(uiApp.ActiveUIDocument.Document);
                // No preset category ids, several categories may be chosen, only categories that
                // accept parameter bindings are listed, and a category is offered even if the
                // model has no element of it.
                modifyCategories.CategoryIds = null;
                modifyCategories.MultiSelect = true;
                modifyCategories.retrieveCategoriesWichOnlyAllowParameterBinding = true;
                modifyCategories.DoNotCheckForElementsInModel = true;
                if (modifyCategories.PromptSelectCategoryWithCategoryGroupingTabs())
                {
                    selectedCategories = modifyCategories.SelectedCategories;
                }
            }

            if (forActiveDocument.IsFamilyDocument || (selectedCategories != null && selectedCategories.Count > 0))
            {
                // The transaction is started before the form opens, so every change the form makes
                // to the document is committed or rolled back as one unit. Its name is the
                // component's display name.
                Transaction transaction = new Transaction(activeDocument);
                transaction.Start(CurrentComponent.Component.DisplayName);
                try
                {
                    var sharedParameterCreationManagerForm = new SharedParameterCreationManagerForm(uiApp);
                    sharedParameterCreationManagerForm.CategoriesForParameterCreation = selectedCategories ;
                    if (sharedParameterCreationManagerForm.ShowDialog() == DialogResult.OK)
                    {
                        // Commit and RollBack are called only while the status is still Started,
                        // because Revit throws when ending a transaction that is not open.
                        if (transaction.GetStatus() == TransactionStatus.Started)
                        {
                            transaction.Commit();
                        }
                        return Result.Succeeded;
                    }
                    else
                    {
                        if (transaction.GetStatus() == TransactionStatus.Started)
                        {
                            transaction.RollBack();
                        }
                        return Result.Cancelled;
                    }
                }
                catch (Exception gt)
                {
                    // An exception from the form rolls back its changes, is shown in a message
                    // box, and ends the command as Cancelled rather than Failed.
                    if (transaction.GetStatus() == TransactionStatus.Started)
                    {
                        transaction.RollBack();
                    }
                    MessageBox.Show(gt.Message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return Result.Cancelled;
                }
            }
            else
            {
                return Result.Cancelled;
            }
        }
    }
}
