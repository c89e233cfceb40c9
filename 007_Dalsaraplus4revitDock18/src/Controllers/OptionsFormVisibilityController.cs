/*
 * Revit external command that opens the options dialog modally. It first creates objects from
 * three libraries so that their assemblies are loaded before the WPF view needs them.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Dalsara.plus4revitDock18.Views;
using Dalsara.plus4revitDock18.Models.Filters;
using Dalsara.plus4revitDock18.ViewModels;
using Dalsara.plus4revitDock18.Utils;
using Selnotia.Dock.Api.Interfaces;
using Selnotia.Dock.Api.Model;
using Selnotia.Dock.IOLayer;
using Selnotia.Utilities;
using static Dalsara.plus4revitDock18.Views.Ribbon;
using Selnotia.MsiAppInstaller.Models;
using Selnotia.XPlorerBar.Library.Implementation;
using Selnotia.GongSolutions.Wpf.DragDrop;
using System.Windows;
using Selnotia.U2UConsult.RichHtmlTextBlock.RichTextBox;

namespace Dalsara.plus4revitDock18.Controllers
{
    /// <summary>
    /// Manual regeneration and a read-only transaction mode mean this command opens no transaction
    /// that changes the model.
    /// </summary>
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.ReadOnly)]

    public class OptionsFormVisibilityController : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            LoadReferencesForWPFHack();
            // The view model receives the filter settings repository and the shared event
            // aggregator from BootStrapper.
            OptionsMainView options = new OptionsMainView(new OptionViewModel(FilterSettings.ConstructFilterSettingsRepository(), BootStrapper.EventAggregator));
            // Blocks until the dialog closes. The command reports Succeeded however the dialog was
            // closed.
            options.ShowDialog();

            return Result.Succeeded;
        }

        private static void LoadReferencesForWPFHack()
        {
            // Workaround for lack of ability to reference assemblies natively in Revit extensions
            // Incredibly hacky, but works, force Revit to load assemblies even if WPF won't
            XPlorerItem XPlorerItem = new XPlorerItem();
            DefaultDropHandler dragDropHandler = new DefaultDropHandler();
            RichTextBox richTextBox = new RichTextBox();
        }
    }
}
