using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.UI;
using Autodesk.Windows;

namespace Ac.AppApi.Models.RevitRibon
{
    /// <summary>
    /// Builds a tool's own ribbon toolbar; CreateToolbar gives the panel name, the tab name and
    /// the tool's default tab name.
    /// </summary>
    public interface IRevitToolbar
    {
        List<string> CreateToolbar(UIControlledApplication application);
        void HideToolbar(UIControlledApplication application);
    }

    /// <summary>
    /// For tools that give no IRevitToolbar: calls their public static CreateToolbar and
    /// HideToolbar methods, when the assembly has them.
    /// </summary>
    public class RevitToolbarCreatorFromReflection : IRevitToolbar
    {
        private readonly MethodInfo _create;
        private readonly MethodInfo _hide;

        public RevitToolbarCreatorFromReflection(Assembly assembly)
        {
            try
            {
                var methods = assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static)).ToList();
                _create = methods.FirstOrDefault(m => m.Name == "CreateToolbar" && m.ReturnType == typeof(List<string>));
                _hide = methods.FirstOrDefault(m => m.Name == "HideToolbar");
            }
            catch
            {
            }
        }

        public bool IsValid() => _create != null && _hide != null;

        public List<string> CreateToolbar(UIControlledApplication application) => (List<string>)_create.Invoke(null, new object[] { application });

        public void HideToolbar(UIControlledApplication application) => _hide.Invoke(null, new object[] { application });
    }

    public static class RevitRibbonUtils
    {
        /// <summary>
        /// The tabs of that name (or, when none is given, of the app's name) with their panels of
        /// the panel name.
        /// </summary>
        public static List<Tuple<RibbonTab, List<Autodesk.Windows.RibbonPanel>>> Find(string tabName, string panelName, string appName)
        {
            string tab = string.IsNullOrWhiteSpace(tabName) ? appName : tabName;
            return ComponentManager.Ribbon.Tabs.Where(t => t.Title == tab || t.Id == tab)
                .Select(t => Tuple.Create(t, t.Panels.Where(p => p.Source?.Title == panelName).ToList()))
                .Where(t => t.Item2.Count > 0).ToList();
        }
    }
}
