/*
 * Pairs a ParameterInfo with a prefix and postfix, turns the pair into a list box item labelled
 * with the parameter's name, and decides whether two pairs refer to matching parameters.
 */
using RalveDex.ElementExtentions;
using RalveDex.Revit.Extentions.Common.Controls.SortMarkClasses.HellperClasses;

namespace RalveDex.Revit.SmartBrowser.Forms
{
    public class ParameterInfoRename
    {
        public string Prefix { get; set; }
        public string Postfix { get; set; }
        public ParameterInfo ParameterInfo { get; set; }

        public ParameterInfoRename()
        {
        }

        public ParameterInfoRename(string prefix, string postfix, ParameterInfo parameterInfo)
        {
            Prefix = prefix;
            Postfix = postfix;
            ParameterInfo = parameterInfo;
        }

        public MyListBoxItem ToListBoxItem()
        {
            // The item holds this whole object, not just the parameter, so a selected item gives
            // back its prefix and postfix too; a null ParameterInfo throws here.
            return new MyListBoxItem(this, ParameterInfo.Name);
        }

        /// <summary>
        /// Prefix and Postfix are ignored, so entries with the same parameter but different affixes
        /// count as equal; checks stop at the first mismatch.
        /// </summary>
        public bool isEqual(ParameterInfoRename other)
        {
            bool result = true;
            if (other != null)
            {
                try
                {
                    if (ParameterInfo.StorageType != other.ParameterInfo.StorageType)
                        result = false;

                    if (result)
                    {
                        if (ParameterInfo.ParameterType != other.ParameterInfo.ParameterType)
                            result = false;

                        if (result)
                        {
                            if (ParameterInfo.Instance != other.ParameterInfo.Instance)
                                result = false;

                            if (result)
                            {
                                if (ParameterInfo.IsShared != other.ParameterInfo.IsShared)
                                    result = false;

                                if (result)
                                {
                                    if (ParameterInfo.Name != other.ParameterInfo.Name)
                                        result = false;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // A null ParameterInfo on either side throws during the comparisons above and
                    // ends up here as not equal.
                    result = false;
                }
            }
            else
            {
                // A null other is never equal.
                result = false;
            }
            return result;
        }

    }
}
