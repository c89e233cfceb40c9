// Namespaces the screens import but take nothing from (the maker's other libraries and later
// revisions of this one); declared here so their using directives stand.
namespace RalveDex.Revit.SmartBrowser.Tools { }
namespace RalveDex.Revit.SmartBrowser.Classes.ModifyManager { }
namespace RalveDex.Revit.SmartBrowser.MissingParameters { }
namespace RalveDex.Revit.SmartBrowser.Renaming { }
namespace RalveDex.Revit.SmartBrowser.ModificationStatusManger { }
namespace RalveDex.Revit.SmartBrowser.CgTraderService { }
namespace RalveDex.Revit.SmartBrowser.Managers { }
namespace RalveDex.Revit.SmartBrowser.Model { }
namespace RalveDex.Revit.SmartBrowser.DataGridViewExtensions.FindAndReplace { }
namespace RalveDex.Revit.SmartBrowser.SmartBrowserData.SystemConfiguration { }
namespace RalveDex.Revit.SmartBrowser.FamilyMigration { }
namespace RalveDex.T4RAdds { }
namespace RalveDex.Revit.EnvironmentInitialization { }
namespace RalveDex.Revit.NetworkLicense.CustomException { }
namespace RalveDex.Revit.Extentions.Filter { }
namespace RalveDex.Revit.Extentions.Constants { }
namespace RalveDex.Revit.Extentions.Common.Interfaces { }
namespace RalveDex.Revit.Extentions.RatingControl { }
namespace RalveDex.Utilities.ExtensionMethods { }
namespace RalveDex.Utilities.Generic { }
namespace RalveDex.Utilities.Zip { }
namespace Ac.Mui.IO { }
namespace Ac.Config { }
namespace Ac.Gui.Login { }
