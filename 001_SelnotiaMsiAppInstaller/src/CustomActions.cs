using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using Selnotia.MsiAppInstaller.Models;
using Selnotia.MsiAppInstaller.Services;

namespace Selnotia.MsiAppInstaller
{
    /// <summary>
    /// The dock installer's custom action, run once the dock's files are in place. Its data names
    /// the dock's folder (INSTALLFOLDER), the installer file (ORIGINALDATABASE: the configuration
    /// files beside it and the shop keys in its name give the tools) and the network licence
    /// server (DISTRIBUTORURL, optional).
    /// </summary>
    public class CustomActions
    {
        [CustomAction]
        public static ActionResult InstallApps(Session session)
        {
            CustomActionData data = session.CustomActionData;
            session.Log("TOOlS4BIM DOCK : Installing apps");
            ConstantsModel.InstallFolder = new Uri(data["INSTALLFOLDER"]);
            data.TryGetValue("DISTRIBUTORURL", out string distributorUrl);
            if (!string.IsNullOrWhiteSpace(distributorUrl))
            {
                DistributorRepository.SaveWithoutCheck(distributorUrl, session);
            }
            data.TryGetValue("ORIGINALDATABASE", out string installer);
            AppInstallerFromConfig.InstallAppsFromMsiFilesInFolder(session, Path.GetDirectoryName(installer));
            AppInstallerFromConfig.InstallAppsFromMsiFileName(session, installer);
            return ActionResult.Success;
        }
    }
}
