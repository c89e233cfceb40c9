using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using Selnotia.Dock.Api.Model.Apps;
using Selnotia.Utilities;

namespace Selnotia.MsiAppInstaller.Utils
{
    public static class PackageReadUtils
    {
        /// <summary>
        /// A tool describes itself in a ".dtx" file beside its assembly (an AppDescription as
        /// XML). Null when there is none or it cannot be read.
        /// </summary>
        public static AppDescription ReadAppForDeployment(string assemblyPath, Session session)
        {
            try
            {
                string dtx = Path.ChangeExtension(assemblyPath, ".dtx");
                if (!File.Exists(dtx))
                {
                    session?.Log(string.Format("TOOlS4BIM DOCK : App description {0} not found", dtx));
                    return null;
                }
                var app = XmlSerializerUtils.DeserializeXmlFromPath(typeof(AppDescription), dtx) as AppDescription;
                if (app != null)
                {
                    app.AppConfigLocation = Path.GetDirectoryName(assemblyPath);
                    app.AssemblyName = Path.GetFileName(assemblyPath);
                }
                return app;
            }
            catch (System.Exception ex)
            {
                session?.Log(string.Format("ERROR TOOlS4BIM DOCK : App description could not be read: {0}", ex.Message));
                return null;
            }
        }
    }
}
