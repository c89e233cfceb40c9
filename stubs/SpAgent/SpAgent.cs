// Stands in for the Software Potential licence client (Sp.Agent). There is no licence server or
// store here: it holds no licence, refuses every activation and reaches no distributor. Only the
// key format check and the distributor address setting work.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Sp.Agent
{
    public static class SpAgent
    {
        public static IProductContext Product { get; } = new ProductContext();
        public static AgentConfiguration Configuration { get; } = new AgentConfiguration();
        public static DistributorsContext Distributors { get; } = new DistributorsContext();
    }

    public class LicenseRefusedException : Exception
    {
        public LicenseRefusedException() : base("The licence client refused: no licence server is reachable.")
        {
        }
    }

    public interface IProductContext
    {
        string ProductName { get; }
        string ProductVersion { get; }
        IActivationContext Activation { get; }
        ILicensesContext Licenses { get; }
        string GetConfigurationFolder(string name);
    }

    public interface IActivationContext
    {
        bool IsWellFormedKey(string key);
        Task OnlineActivateAsync(string key);
    }

    public interface ILicensesContext
    {
        IEnumerable<ILicense> Valid();
        IEnumerable<ILicense> All();
    }

    public interface ILicense
    {
        string ActivationKey { get; }
        DateTime ValidUntil { get; }
        bool IsEvaluation { get; }
        bool IsConcurrent { get; }
        IEnumerable<string> Features { get; }
    }

    internal class ProductContext : IProductContext, IActivationContext, ILicensesContext
    {
        // Five groups of five letters or digits, joined by hyphens.
        private static readonly Regex KeyFormat = new Regex("^[A-Z0-9]{5}(-[A-Z0-9]{5}){4}$", RegexOptions.IgnoreCase);

        public string ProductName => "TOOLS 4 BIM";
        public string ProductVersion => "2018";
        public IActivationContext Activation => this;
        public ILicensesContext Licenses => this;

        public string GetConfigurationFolder(string name)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sp.Agent", name);
        }

        public bool IsWellFormedKey(string key) => key != null && KeyFormat.IsMatch(key.Trim());

        /// <summary>
        /// The returned task has already failed, so awaiting it throws LicenseRefusedException at
        /// once. The real client contacts the licence server to activate the key.
        /// </summary>
        public Task OnlineActivateAsync(string key)
        {
            var refused = new TaskCompletionSource<object>();
            refused.SetException(new LicenseRefusedException());
            return refused.Task;
        }

        public IEnumerable<ILicense> Valid() => new ILicense[0];

        public IEnumerable<ILicense> All() => new ILicense[0];
    }

    public class AgentConfiguration
    {
        public Uri DistributorBaseUri { get; set; }
    }

    public class DistributorsContext
    {
        /// <summary>
        /// No distributor is reachable from the stand-in.
        /// </summary>
        public bool CanConnect(Uri distributor) => false;

        public string ServiceVersion(Uri distributor) => throw new LicenseRefusedException();
    }
}
