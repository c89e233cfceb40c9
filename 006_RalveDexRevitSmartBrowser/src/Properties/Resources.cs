/*
 * Each text property looks its key up again on every read, and the key is the property's own name
 * through nameof; a key missing from the table gives null.
 */
using System.Drawing;
using System.Resources;

namespace RalveDex.Revit.SmartBrowser.Properties
{
    /// <summary>The texts of Resources.resx; the blank thumbnail is a placeholder image.</summary>
    internal static partial class Resources
    {
        /// <summary>
        /// The base name has to match the embedded resource's full name in this assembly, or the
        /// first lookup throws.
        /// </summary>
        static readonly ResourceManager Manager = new ResourceManager("RalveDex.Revit.SmartBrowser.Properties.Resources", typeof(Resources).Assembly);

        internal static string ApplicationData_ProductLI => Manager.GetString(nameof(ApplicationData_ProductLI));
        internal static string ApplicationData_SubProductLI => Manager.GetString(nameof(ApplicationData_SubProductLI));
        internal static string SmartBrowser_FamiliesFile => Manager.GetString(nameof(SmartBrowser_FamiliesFile));
        internal static string XML_Version => Manager.GetString(nameof(XML_Version));
        internal static string Configutation_File => Manager.GetString(nameof(Configutation_File));
        internal static string Parameter_Based => Manager.GetString(nameof(Parameter_Based));
        /// <summary>
        /// Each read makes a new bitmap, so every caller holds its own.
        /// </summary>
        internal static Bitmap _Blank128 => new Bitmap(128, 128);
    }
}
