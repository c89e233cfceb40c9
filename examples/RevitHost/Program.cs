// Plays the host's part for one add-in: reads its .addin manifest, loads the assembly it names, calls
// OnStartup on the stand-in application (then lets the host idle a few ticks), or runs a named command
// with ExternalCommandData over a stand-in document.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: RevitHost <manifest.addin> [command class name]");
                return 2;
            }
            var manifest = Path.GetFullPath(args[0]);
            var folder = Path.GetDirectoryName(manifest);
            // Assemblies the runtime cannot resolve, such as the add-in's own dependencies, are
            // looked up by simple name next to the manifest: a request for "Foo.Core, Version=..."
            // tries folder\Foo.Core.dll. Returning null lets the load fail as it would without
            // this handler.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                var path = Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(path) ? Assembly.LoadFrom(path) : null;
            };

            var uiApp = new UIApplication();
            // One document is made active before any add-in is loaded, so whichever add-in is
            // started sees the same active document.
            uiApp.ActiveUIDocument = new UIDocument(new Document { Title = "Project1" });
            var addIns = XDocument.Load(manifest).Root.Elements("AddIn").ToList();
            var wanted = args.Length > 1 ? args[1] : null;
            foreach (var addIn in addIns)
            {
                var type = (string)addIn.Attribute("Type");
                var className = (string)addIn.Element("FullClassName");
                // With a class name given, only the entry whose FullClassName equals it is taken,
                // whatever its Type. Without one, only entries of Type Application are taken, so a
                // command runs only when it is named. An entry whose class implements neither
                // interface is skipped, and the loop goes on.
                if (wanted != null ? className != wanted : type != "Application") continue;
                var assembly = Assembly.LoadFrom(Path.Combine(folder, (string)addIn.Element("Assembly")));
                // The throwing overload makes a FullClassName that the assembly lacks end Main
                // with an exception rather than with exit code 1.
                var instance = Activator.CreateInstance(assembly.GetType(className, true));
                if (instance is IExternalApplication application)
                    return Start(application, uiApp);
                if (instance is IExternalCommand command)
                    return Run(command, uiApp);
            }
            Console.WriteLine("No add-in to start in " + manifest);
            return 1;
        }

        static int Start(IExternalApplication application, UIApplication uiApp)
        {
            var controlled = new UIControlledApplication(uiApp);
            ExternalEvent.Application = uiApp;
            // The result stays Failed unless OnStartup returns, so a throw still gives exit code
            // 1. The tabs, the panels and OnShutdown below are still run in that case.
            var result = Result.Failed;
            try
            {
                result = application.OnStartup(controlled);
                Console.WriteLine($"OnStartup: {result}");
            }
            catch (Exception e)
            {
                // The host reports a failed start and keeps what the add-in made before it failed.
                Console.WriteLine($"OnStartup threw {e.GetType().Name}: {e.Message}");
            }
            foreach (var tab in controlled.Tabs)
                Console.WriteLine($"  tab {tab}");
            foreach (var panel in controlled.Panels)
                Console.WriteLine($"  panel {panel.Name}{(panel.Tab != null ? " (tab " + panel.Tab + ")" : "")}: {string.Join(", ", panel.Items.Select(i => i.Name))}");
            for (var tick = 0; tick < 3; tick++) uiApp.RaiseIdling();
            Console.WriteLine($"OnShutdown: {application.OnShutdown(controlled)}");
            // Exit codes are 2 for a usage error, 1 when no add-in matched or startup did not
            // return Succeeded, and 0 otherwise. Cancelled also counts as failure here.
            return result == Result.Succeeded ? 0 : 1;
        }

        static int Run(IExternalCommand command, UIApplication uiApp)
        {
            var message = "";
            var result = command.Execute(new ExternalCommandData { Application = uiApp }, ref message, new ElementSet());
            // TrimEnd drops the trailing space when the command left the message empty, so the
            // line reads "Foo: Succeeded" rather than "Foo: Succeeded ".
            Console.WriteLine($"{command.GetType().Name}: {result} {message}".TrimEnd());
            if (TaskDialog.LastMessage != null) Console.WriteLine("  message shown: " + TaskDialog.LastMessage);
            // Unlike Start, only Failed counts as failure here, so a command that returns
            // Cancelled exits with 0.
            return result == Result.Failed ? 1 : 0;
        }
    }
}
