/*
 * Supplies a description attribute whose text is looked up through Localization each time
 * Description is read, with a stored default passed alongside the key.
 */
using Ac.Mui;
using System.ComponentModel;

namespace Selnotia.MsiAppInstaller
{
    public class LocalizedAttribute : DescriptionAttribute
    {
        private string _defaultValue;
        public LocalizedAttribute(string displayNameKey, string defaultValue) : base(displayNameKey)
        {
            _defaultValue = defaultValue;
        }

        public override string Description
        {
            get
            {
                // The base holds only the key, so each read repeats the lookup.
                return Localization.GetString(base.DescriptionValue, _defaultValue);
            }
        }
    }
}
