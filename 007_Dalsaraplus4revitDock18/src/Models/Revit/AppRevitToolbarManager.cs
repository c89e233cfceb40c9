/*
 * Shows, hides and floats the Revit ribbon toolbar that a Dock app's assembly provides. Each
 * manager holds an IRevitToolbar creator found in that assembly and remembers the tab and panel
 * names the creator reported, which later ribbon lookups depend on. The static entry points toggle
 * an app's toolbar through app.ToolbarManager; for a free tool with client-info errors, a prompt
 * is shown first. Ribbon changes run as tasks on CommandQueueController, and each change writes
 * the app's toolbar state back through DockRegisterAppToRegistryController.
 */
namespace Dalsara.plus4revitDock18.Models.Revit
{
    using Dalsara.plus4revitDock18.Controllers;
    using Dalsara.plus4revitDock18.Utils;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Autodesk.Windows;
    using Ac.AppApi.Models.RevitRibon;
    using Selnotia.Dock.Api.Model.Apps;
    using Selnotia.Utilities;
    using Views.WPF;
    using static ClientInfo;
    using System.Windows;

    public class AppRevitToolbarManager
    {
        /// <summary>
        /// Created lazily on first read and shared by every instance; the setter can replace it.
        /// </summary>
        private static ICommand _createRevitToolbar;

        /// <summary>
        /// Panel and tab names reported by the creator. They stay empty until SetCreatedToolbarInfo
        /// fills them after a first build, and every RevitRibbonUtils.Find call searches with them.
        /// </summary>
        private string createdPanelName = "";

        private string createdTabName = "";

        private IRevitToolbar revitToolBarCreator;

        public string CreatedPanelName
        {
            get { return this.createdPanelName; }
            set { this.createdPanelName = value; }
        }

        public string CreatedTabName
        {
            get { return this.createdTabName; }
            set { this.createdTabName = value; }
        }

        public static ICommand CreateRevitToolbar
        {
            get
            {
                if (null == _createRevitToolbar)
                {
                    // The lambda parameter is typed object, so the command binds to
                    // Create(object), which ignores anything that is not a SmartRevitAppModel.
                    _createRevitToolbar = new RelayCommand(param => Create(param));
                }

                return _createRevitToolbar;
            }

            set { _createRevitToolbar = value; }
        }

        public IRevitToolbar RevitToolBarCreator
        {
            get { return this.revitToolBarCreator; }
            set { this.revitToolBarCreator = value; }
        }

        public AppRevitToolbarManager()
        {
        }

        public AppRevitToolbarManager(Assembly appAssembly)
        {
            RevitToolBarCreator = GetRevitToolbarCreatorFromAssembly(appAssembly);
        }

        /// <summary>
        /// Prefers a type in the assembly that implements IRevitToolbar, built with its
        /// parameterless constructor. If no such type is found or construction throws, it falls
        /// back to RevitToolbarCreatorFromReflection, and it returns null when that fallback also
        /// reports itself invalid.
        /// </summary>
        private static IRevitToolbar GetRevitToolbarCreatorFromAssembly(Assembly appAssembly)
        {
            IRevitToolbar revitToolbarCreator = null;

            try
            {
                var t = ReflectionUtils.GetInterfaceImplementations<IRevitToolbar>(appAssembly);

                if (t != null)
                {
                    revitToolbarCreator = (IRevitToolbar)Activator.CreateInstance(t);
                }
            }
            catch
            {
            }

            if (revitToolbarCreator == null)
            {
                var reflectionCreator = new RevitToolbarCreatorFromReflection(appAssembly);
                if (reflectionCreator.IsValid())
                {
                    revitToolbarCreator = reflectionCreator;
                }
            }
            
            return revitToolbarCreator;
        }

        /// <summary>
        /// Entry point for the command; non-app parameters are ignored and every exception is
        /// swallowed.
        /// </summary>
        public static void Create(object param)
        {
            try
            {
                var app = param as SmartRevitAppModel;

                if (app != null)
                {
                    // A free app whose client information has errors goes through the prompt
                    // first; the returned task is not awaited, so Create returns while the prompt
                    // is still open.
                    if (app.AppCommerceType == AppCommercialType.Free && ClientInfoSingleton.HasErrors())
                    {
                        CreateForFreeToolWithInfoFill(app);
                    }
                    else
                    {
                        CreateOrHide(app);
                    }
                }
            }
            catch
            {
            }
        }

		public static async Task CreateForFreeToolWithInfoFill(SmartRevitAppModel app)
		{
			try
			{
				if (app != null) {
					// Only a true answer from the prompt goes on to toggle the toolbar; false
					// leaves the ribbon unchanged.
					var nextStepValue = await Utils.ModalContentMessageBoxUtils.ShowFreeToolClientInfo(app?.AppName);
					if (nextStepValue) {
						CreateOrHide(app);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Toggles the toolbar: when all of its found panels are visible it is hidden, and
		/// otherwise it is created or shown again.
		/// </summary>
		public static void CreateOrHide(SmartRevitAppModel app)
        {
            try
            {
                if (app != null && null != app.ToolbarManager)
                {
                    if (app.ToolbarManager.IsRibonVisible(app))
                    {
                        app.ToolbarManager.HideToolbar(app);
                    }
                    else
                    {
                        // The argument's static type is SmartRevitAppModel, so this calls the
                        // internal Create overload rather than the command entry point, and the
                        // free-tool check does not run again.
                        Create(app);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds or re-shows the toolbar only when it is not already fully visible; a failing
        /// CreateToolbar is swallowed so that the help URL is still set.
        /// </summary>
        internal static void Create(SmartRevitAppModel app)
        {
            if (app != null && null != app.ToolbarManager)
            {
                if (!app.ToolbarManager.IsRibonVisible(app))
                {
                    try
                    {
                        app.ToolbarManager.CreateToolbar(app);
                    }
                    catch
                    {
                    }
                }

                OverrideHelpUrl(app); // must be called ALWAYS ... to also work if we activate license at runtime
            }
        }

        /// <summary>
        /// The AppDomain data key is the app GUID followed by HelpUrl, so each app has its own
        /// slot.
        /// </summary>
        internal static void OverrideHelpUrl(SmartRevitAppModel app)
        {
            try
            {
                AppDomain.CurrentDomain.SetData($"{app.AppGUID}HelpUrl", app.HelpUrl); // Prevent crash override the Help URL right before create the ToolBar
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true only when Find matches at least one tab and every panel listed for each
        /// matched tab is visible; a tab entry with no panels counts as visible. No match, or any
        /// exception, gives false.
        /// </summary>
        private bool IsRibonVisible(SmartRevitAppModel app)
        {
            bool visible = false;
            try
            {
                var founds = RevitRibbonUtils.Find(this.CreatedTabName, this.CreatedPanelName, app.AppName);

                if (founds != null && founds.Count > 0)
                {
                    // Example: with two matched panels and one of them hidden, the result is
                    // false, so CreateOrHide shows the toolbar instead of hiding it.
                    visible = founds.All(x => x.Item2.All(p => p.IsVisible));
                }
            }
            catch
            {
            }

            return visible;
        }

        /// <summary>
        /// Hides the matched panels at once, then queues the creator's own HideToolbar and the
        /// registry update; true means that work was queued, not that it has run.
        /// </summary>
        internal bool HideToolbar(SmartRevitAppModel app)
        {
            try
            {
                if (this.revitToolBarCreator != null)
                {
                    var founds = RevitRibbonUtils.Find(this.CreatedTabName, this.CreatedPanelName, app.AppName);

                    if (founds != null && founds.Count > 0)
                    {
                        foreach (var item in founds)
                        {
                            item.Item2.ForEach(p => p.IsVisible = false);
                            // The count covers all panels on the tab, so a tab that still has
                            // other visible panels stays shown; only a tab left with none is
                            // hidden.
                            if (item.Item1.Panels.Count(x => x.IsVisible) == 0)
                            {
                                item.Item1.IsVisible = false;
                            }
                        }
                    }

                    CommandQueueController.EnqueueTask(() =>
                    {
                        this.revitToolBarCreator.HideToolbar(UIApplicationModel.ControlledApplication);
                        if (app != null)
                        {
                            app.IsCreateRevitToolbar = false;
                            DockRegisterAppToRegistryController.SetAppToolbarCreated(app);
                        }
                    });

                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Create runs inside a queued task, and the panel lookup is queued from within that task
        /// so it comes after whatever Create itself queued.
        /// </summary>
        public void SetFloating(SmartRevitAppModel app)
        {
            try
            {
                CommandQueueController.EnqueueTask(() =>
                {
                    Create(app);

                    CommandQueueController.EnqueueTask(() =>
                    {
                    var founds = RevitRibbonUtils.Find(this.CreatedTabName, this.CreatedPanelName, app.AppName);

                    if (founds != null && founds.Count > 0)
                    {
                        foreach (var item in founds)
                        {
                            var ribbonControl = item.Item1.RibbonControl;

                            if (ribbonControl != null)
                            {
                                // SuspendPanelUpdate, GetNewFloatingGroup and ResumePanelUpdate
                                // are called by name through reflection rather than directly.
                                var method = ReflectionUtils.GetMethod<RibbonControl>("SuspendPanelUpdate");
                                method.Invoke(ribbonControl, null);
                            }
                            
                            foreach (var panel in item.Item2)
                            {
                                // Each panel starts at screen point 100,100 and gets its own
                                // floating group number, parsed from the text of
                                // GetNewFloatingGroup's result.
                                panel.InitialFloatingLocation = new Point(100, 100);
                                panel.IsFloating = true;
                                
                                if (ribbonControl != null)
                                {
                                    var method = ReflectionUtils.GetMethod<RibbonControl>("GetNewFloatingGroup");
                                    panel.FloatingGroup = int.Parse(method.Invoke(ribbonControl, null).ToString());
                                }
                                if (ribbonControl != null)
                                {
                                    var method = ReflectionUtils.GetMethod<RibbonControl>("ResumePanelUpdate");
                                    method.Invoke(ribbonControl, new object[] { true});
                                }

                                panel.IsFloating = true;

                            }
                        }
                    }
                    });
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Calls SetAcMuiLanguage before queuing; the queued task either re-shows an existing
        /// toolbar or asks the creator to build one. Returns true once the task is queued, and
        /// false when there is no creator or queuing throws.
        /// </summary>
        internal bool CreateToolbar(SmartRevitAppModel app)
        {
            try
            {
                if (this.revitToolBarCreator != null)
                {
                    ApplicationControllers.SetAcMuiLanguage();

                    CommandQueueController.EnqueueTask(() =>
                    {
                        var founds = RevitRibbonUtils.Find(this.CreatedTabName, this.CreatedPanelName, app.AppName);

                        if (founds != null && founds.Count > 0)
                        {
                            foreach (var item in founds)
                            {
                                // An existing toolbar is shown by making every matched tab and
                                // panel visible and activating the first matched tab.
                                founds.ForEach(x => x.Item1.IsVisible = true);
                                founds.ForEach(x => x.Item2.ForEach(rp => rp.IsVisible = true));
                                ComponentManager.Ribbon.ActiveTab = founds.FirstOrDefault().Item1;
                            }
                        }
                        else
                        {
                            // Nothing matched, so the creator builds the toolbar and returns its
                            // panel and tab names; a null or empty list leaves the stored names
                            // unchanged and skips the lookup.
                            var panelAndTabName = this.revitToolBarCreator.CreateToolbar(UIApplicationModel.ControlledApplication);

                            if (!CollectionUtils.IsNullOrEmptyIList(panelAndTabName))
                            {
                                this.SetCreatedToolbarInfo(panelAndTabName);

                                DockRegisterAppToRegistryController.SetAppToolbarCreated(app);

                                // The names were stored just above, and this Find depends on them
                                // through CreatedTabName and CreatedPanelName.
                                founds = RevitRibbonUtils.Find(this.CreatedTabName, this.CreatedPanelName, app.AppName);

                                if (founds != null && founds.Count > 0)
                                {
                                    ComponentManager.Ribbon.ActiveTab = founds.FirstOrDefault().Item1;
                                    founds.ForEach(x => x.Item2.ForEach(rp => HideAboutItem(rp)));
                                }
                            }
                        }

                        // Runs on both paths, marking the app as having a toolbar and registering
                        // that state.
                        if (app != null)
                        {
                            app.IsCreateRevitToolbar = true;
                            DockRegisterAppToRegistryController.SetAppToolbarCreated(app);
                        }
                    });

                    return true;
                }
            }
            catch
            {
            }

            return false;
        }
        
        /// <summary>
        /// Walks the items of the panel's Source; a null panel, a null source or any exception
        /// leaves the panel as it is.
        /// </summary>
        private void HideAboutItem(RibbonPanel rp)
        {
            try
            {
                if (rp != null)
                {
                    var source = rp.Source;

                    if (source != null)
                    {
                        Hide(source.Items);
                    }
                }
            }
            catch
            {
            }
        }

        private static List<string> CommandstoHide = new List<string> { "commandAbout", "cAbout", "About", "commandUpdate", "cUpdate", "Update Now!"
        };
        /// <summary>
        /// An item is hidden when its Name or Text exactly equals an entry in the list, or when its
        /// Id ends with an entry regardless of case, so any Id ending in "update" matches. List
        /// buttons and row panels are searched recursively.
        /// </summary>
        private static void Hide(RibbonItemCollection items)
        {
            foreach (var ri in items)
            {
                if (CommandstoHide.Contains(ri.Name) || CommandstoHide.Contains(ri.Text))
                {
                    ri.IsVisible = false;
                }

                if (ri.IsVisible && !string.IsNullOrWhiteSpace(ri.Id) && CommandstoHide.Any(x => ri.Id.ToLower().EndsWith(x.ToLower())))
                {
                    ri.IsVisible = false;
                }

                var item = ri as RibbonListButton;

                if (item != null)
                {
                    Hide(item.Items);
                }
                else
                {
                    var panel = ri as RibbonRowPanel;

                    if (panel != null)
                    {
                        Hide(panel.Items);
                    }
                }
            }
        }

        /// <summary>
        /// Narrower than Hide: it matches on Name only and does not descend into nested items.
        /// </summary>
        private static void HideIfFound(RibbonItemCollection items)
        {
            foreach (var ri in items)
            {
                if (CommandstoHide.Contains(ri.Name))
                {
                    ri.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Index 0 is the panel name and index 1 the tab name, with index 2 used when index 1 is
        /// blank; for example, ["Tools", "", "Add-Ins"] gives the tab Add-Ins. A list with one
        /// entry sets only the panel name, then the index access throws into the empty catch.
        /// </summary>
        private void SetCreatedToolbarInfo(List<string> panelAndTabNames)
        {
            try
            {
                if (panelAndTabNames != null && panelAndTabNames.Count > 0)
                {
                    this.CreatedPanelName = panelAndTabNames[0];
                    this.CreatedTabName = panelAndTabNames[1];

                    if (string.IsNullOrWhiteSpace(this.CreatedTabName))
                    {
                        this.CreatedTabName = panelAndTabNames[2];
                    }
                }
            }
            catch
            {
            }
        }
    }
}
