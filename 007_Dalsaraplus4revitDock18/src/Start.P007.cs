using System;
using Dalsara.plus4revitDock18.Models;

namespace Dalsara.plus4revitDock18
{
    public partial class Start
    {
        /// <summary>
        /// Downloads go through the system proxy.
        /// </summary>
        public static bool UseDefaultProxy { get; set; }

        /// <summary>
        /// True while the host runs the add-in's start.
        /// </summary>
        public static bool IsApplicationInOnStartPhase { get; set; }

        /// <summary>
        /// Calls the tool's own start, where its assembly has an application class the host
        /// would call (OnStartup of an IExternalApplication); its failure stays with the tool.
        /// </summary>
        public static void TryToCallOnStartupForLoadedApp(SmartRevitAppModel app)
        {
            try
            {
                var type = Selnotia.Utilities.ReflectionUtils.GetInterfaceImplementations<Autodesk.Revit.UI.IExternalApplication>(app.Assembly);
                if (type != null && UIApplicationModel.ControlledApplication != null)
                {
                    ((Autodesk.Revit.UI.IExternalApplication)Activator.CreateInstance(type)).OnStartup(UIApplicationModel.ControlledApplication);
                }
            }
            catch
            {
            }
        }
    }
}
