using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.UI;
using Ac.AppApi.Controllers.Interfaces;

namespace Ac.AppApi.Controllers.Interfaces
{
    /// <summary>
    /// A dock tool whose assembly is loaded and whose menu the dock shows.
    /// </summary>
    public interface IDockableMenuOwner
    {
        Assembly Assembly { get; }
        Ac.AppApi.Models.Menu.DocableMenu Menu { get; set; }
    }

    /// <summary>
    /// A tool class the dock starts itself, handing it the host application.
    /// </summary>
    public interface ISmartRevitAppWithResult
    {
        Result Start(UIApplication application);
    }
}

namespace Ac.AppApi.Models.Menu
{
    public class DocableMenu
    {
        public List<DocableMenuGroup> MenuGroups { get; set; } = new List<DocableMenuGroup>();
    }

    public class DocableMenuGroupDefinition
    {
        public string Text { get; set; }
    }

    public class DocableMenuGroup
    {
        public DocableMenuGroupDefinition Definition { get; set; } = new DocableMenuGroupDefinition();
        public List<DockableMenuItem> MenuItems { get; set; } = new List<DockableMenuItem>();
    }

    public class DockableMenuItem
    {
        public string AssemblyPath { get; set; }
        public string ClassName { get; set; }
        public string Text { get; set; }
        public object LargeImage { get; set; }
    }

    public static class DocableMenuLoader
    {
        /// <summary>
        /// One group, named after the assembly, with an item for each command class of the
        /// tool's assembly (IExternalCommand or ISmartRevitAppWithResult); null when it has none.
        /// The menu is also kept on the tool.
        /// </summary>
        public static DocableMenu LoadMenus(IDockableMenuOwner app)
        {
            if (app?.Assembly == null) return null;
            Type[] types;
            try
            {
                types = app.Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            var commands = types.Where(t => t.IsClass && !t.IsAbstract && (typeof(IExternalCommand).IsAssignableFrom(t) || typeof(ISmartRevitAppWithResult).IsAssignableFrom(t))).ToList();
            if (commands.Count == 0) return null;
            var group = new DocableMenuGroup();
            group.Definition.Text = app.Assembly.GetName().Name;
            group.MenuItems.AddRange(commands.Select(t => new DockableMenuItem { AssemblyPath = app.Assembly.Location, ClassName = t.FullName, Text = t.Name }));
            var menu = new DocableMenu();
            menu.MenuGroups.Add(group);
            app.Menu = menu;
            return menu;
        }
    }
}
