using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace RalveDex.Utilities
{
    public static partial class CollectionUtils
    {
        public static bool IsNullOrEmpty(this ICollection collection) => collection == null || collection.Count == 0;
    }

    public static partial class RegionUtils
    {
        public static string GetDateInCurrentShortDateFormate(DateTime date) => date.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentCulture);
    }

    public static partial class MessageBoxUtilities
    {
        /// <summary>Shows a message with the add-in's caption; isInFront keeps it above other windows.</summary>
        public static DialogResult ShowMessage1(string message, MessageBoxIcon icon, bool isInApp, bool isInFront)
        {
            var options = isInFront ? MessageBoxOptions.DefaultDesktopOnly : 0;
            return MessageBox.Show(message, AppDomainUtils.ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, icon, MessageBoxDefaultButton.Button1, options);
        }
    }
}
