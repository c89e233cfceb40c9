using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RalveDex.Utilities.AppDomainUtils;

namespace Tests
{
    /// <summary>
    /// A temporary folder (also the tool's application data folder) and the user at the screens:
    /// each scripted step acts on the next window of its type once shown (the windows it opens meanwhile
    /// are met by the next steps); any other modal window, such as a message box, is closed.
    /// </summary>
    sealed class Part006Sandbox : IDisposable
    {
        readonly Timer _timer = new Timer { Interval = 100 };
        readonly Queue<(Type type, Action<Form> act)> _steps = new Queue<(Type, Action<Form>)>();
        readonly HashSet<Form> _acting = new HashSet<Form>();
        readonly DateTime _deadline = DateTime.Now.AddMinutes(2);
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "p006" + Guid.NewGuid().ToString("N"));
        public readonly List<string> Closed = new List<string>();
        /// <summary>What a step threw (the screens go on, closed as any other).</summary>
        public readonly List<Exception> Errors = new List<Exception>();

        public Part006Sandbox(params (Type, Action<Form>)[] steps)
        {
            _ = Part001Package.Root; // the user's application data folder is a temporary one from here on
            Directory.CreateDirectory(Folder);
            ConfigAppDomain.InitAppDomain("en", Folder, "data");
            foreach (var step in steps) _steps.Enqueue(step);
            _timer.Tick += (s, e) => Tick();
            _timer.Start();
        }

        void Tick()
        {
            var forms = Application.OpenForms.Cast<Form>().Where(f => f.Visible && !_acting.Contains(f)).ToList();
            if (_steps.Count > 0 && forms.LastOrDefault(f => f.GetType() == _steps.Peek().type) is Form next)
            {
                var act = _steps.Dequeue().act;
                _acting.Add(next);
                // a timer does not tick again while its own tick runs: the windows this step opens are met by a new one
                var nested = new Timer { Interval = 100 };
                nested.Tick += (s, e) => Tick();
                nested.Start();
                try { act(next); } catch (Exception e) { Errors.Add(e); } finally { nested.Dispose(); _acting.Remove(next); }
                return;
            }
            foreach (var form in forms.Where(f => f.Modal && (DateTime.Now > _deadline || _steps.Count == 0 || f.GetType() != _steps.Peek().type)))
            {
                Closed.Add(form.GetType().Name + ": " + form.Text);
                form.Close();
            }
        }

        /// <summary>A sandbox whose folder dialog answers with the sandbox's own folder.</summary>
        public static Part006Sandbox PickingItsFolder()
        {
            Part006Sandbox box = null;
            box = new Part006Sandbox((typeof(CommonDialog).GetNestedType("DialogForm", BindingFlags.NonPublic), form =>
            {
                var dialog = typeof(CommonDialog).GetNestedType("DialogForm", BindingFlags.NonPublic).GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                typeof(FolderBrowserDialog).GetField("selectedPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dialog, box.Folder);
                form.DialogResult = DialogResult.OK;
            }));
            return box;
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
