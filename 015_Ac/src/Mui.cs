// Stands in for Ac.Mui (the maker's localisation library): control texts and the thread culture.
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace Ac.Mui
{
    public static partial class Localization
    {
        /// <summary>Gives each control of the tree the text of its key (here the key itself).</summary>
        public static void SetControlsText(Control control)
        {
            control.Text = GetString(control.Text);
            foreach (Control child in control.Controls) SetControlsText(child);
        }
    }
}

namespace Ac.Mui.Utils
{
    /// <summary>The culture the host thread started with, and the English decimal format the tools compute in.</summary>
    public static class Culture
    {
        static readonly CultureInfo Original = Thread.CurrentThread.CurrentCulture;

        public static void ResetCurrentCultureToOriginal() => Thread.CurrentThread.CurrentCulture = Original;

        public static void SetEnglishDecimalNumberFormat()
        {
            var culture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
            culture.NumberFormat = CultureInfo.GetCultureInfo("en-US").NumberFormat;
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }
}
