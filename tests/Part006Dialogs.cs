using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RalveDex.Utilities.AppDomainUtils;

namespace Tests
{
    /// <summary>A temporary folder (also the tool's application data folder) and closing of the message boxes the code shows.</summary>
    sealed class Part006Sandbox : IDisposable
    {
        readonly Timer _timer = new Timer { Interval = 200 };
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "p006" + Guid.NewGuid().ToString("N"));

        public Part006Sandbox()
        {
            Directory.CreateDirectory(Folder);
            ConfigAppDomain.InitAppDomain("en", Folder, "data");
            _timer.Tick += (s, e) => { foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) f.Close(); };
            _timer.Start();
        }

        public string File(string name, string text = "")
        {
            var path = Path.Combine(Folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        public void Dispose()
        {
            _timer.Dispose();
            try { Directory.Delete(Folder, true); } catch { }
        }
    }
}
