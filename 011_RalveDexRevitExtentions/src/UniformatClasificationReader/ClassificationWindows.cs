/*
 * Reads a tab-separated classification file into code and title entries, then shows them in a
 * window with a list to pick one from. The window's constructor calls Read and binds the list to
 * the result. It preselects the entry whose code equals the current value and adds an OK button
 * under the list. The caller reads SelectedPropertyValue once the dialog closes. The two
 * subclasses only fix the file and the title. The OmniClass window passes no current value, so
 * nothing is preselected there.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using RalveDex.Utilities.AppDomainUtils;

namespace RalveDex.Revit.Extentions.UniformatClasificationReader
{
    /// <summary>One code of a classification (Uniformat assembly code or OmniClass number) with its title.</summary>
    public class UniformatEntry
    {
        public string Key;
        public string Description;

        public UniformatEntry Dublicate() => new UniformatEntry { Key = Key, Description = Description };

        public override string ToString() => Key + "  " + Description;

        /// <summary>The entries of a tab-separated classification file (code, title) in the tool's data folder.</summary>
        internal static List<UniformatEntry> Read(string fileName)
        {
            var path = ApplicationData.GetFileName(fileName);
            // A missing file gives an empty list, so the window opens with nothing to choose
            // rather than failing.
            if (!File.Exists(path)) return new List<UniformatEntry>();
            // Lines without a tab split into one part and are dropped, and columns after the
            // second are ignored. For example, "A10\tFoundations" gives key "A10" and description
            // "Foundations", both trimmed.
            return File.ReadAllLines(path).Select(l => l.Split('\t')).Where(p => p.Length > 1)
                .Select(p => new UniformatEntry { Key = p[0].Trim(), Description = p[1].Trim() }).ToList();
        }
    }
}

namespace RalveDex.Revit.Extentions.UniformatClasificationReader.WPF
{
    /// <summary>A list of classification entries to choose one from; the current value is preselected.</summary>
    public class ClassificationWindow : Window
    {
        readonly ListBox _list = new ListBox();
        public UniformatEntry SelectedPropertyValue => _list.SelectedItem as UniformatEntry;

        protected ClassificationWindow(string fileName, string title, string current)
        {
            Title = title;
            Width = 500;
            Height = 500;
            var entries = UniformatEntry.Read(fileName);
            _list.ItemsSource = entries;
            // Codes are compared exactly, with ordinal string equality that is case-sensitive.
            // With no match, or a null current value, nothing is selected.
            _list.SelectedItem = entries.FirstOrDefault(e => e.Key == current);
            var ok = new Button { Content = Ac.Mui.Localization.GetString("buttonOK", "OK"), IsDefault = true };
            // OK sets DialogResult to true only when an entry is selected. With none selected it
            // sets false, which closes a window shown with ShowDialog as cancelled.
            ok.Click += (s, e) => DialogResult = SelectedPropertyValue != null;
            var panel = new DockPanel();
            // The button is docked at the bottom before the list is added. The list, as the last
            // child, then fills the rest of the panel.
            DockPanel.SetDock(ok, Dock.Bottom);
            panel.Children.Add(ok);
            panel.Children.Add(_list);
            Content = panel;
        }
    }

    public class OmniClassTreeWindow : ClassificationWindow
    {
        public OmniClassTreeWindow(Document document, string category) : base("OmniClassTaxonomy.txt", "OmniClass - " + category, null) { }
    }

    public class AssemblyUniformatCodeTreeWindow : ClassificationWindow
    {
        public AssemblyUniformatCodeTreeWindow(Document document, string current) : base("UniformatClassifications.txt", "Uniformat", current) { }
    }
}
