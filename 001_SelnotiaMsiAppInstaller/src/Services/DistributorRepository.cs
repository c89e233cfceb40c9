/*
 * Sets the agent's distributor base address from a string and returns a boolean instead of
 * throwing. Progress and errors go to an optional installer session log.
 */
using Microsoft.Deployment.WindowsInstaller;
using Sp.Agent;
using System;

namespace Selnotia.MsiAppInstaller.Services
{
    public static class DistributorRepository
    {
        public static bool SaveWithoutCheck(string distributorUrl, Session session = null)
        {
            try
            {
                var foldExists = SpAgent.Product.GetConfigurationFolder("Sp.Agent.Distributor.Configuration");
                session?.Log("TOOlS4BIM DOCK: formating uri from " + distributorUrl);
                // A null, empty or relative string throws here, so the configuration stays
                // unchanged and false is returned.
                var uri = new Uri(distributorUrl);
                session?.Log(string.Format("TOOlS4BIM DOCK: uri formatted {0}", uri));
                SpAgent.Configuration.DistributorBaseUri = uri;
                return true;
            }
            catch (Exception ex)
            {
                // With no session, the failure leaves no trace except the false result.
                session?.Log("ERROR TOOlS4BIM DOCK SetDefaultUri(): License server network path set error:\n" + (ex.Message + ".\nStack trace:\n" + ex.StackTrace + "\nExeption string:\n" + ex.ToString()));
            }
            return false;
        }
    }
}
