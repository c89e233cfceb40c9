/*
 * Supplies localized strings to WPF, both as a XAML markup extension and as a value converter.
 * ProvideValue looks up Key through Localization.GetString, passing DefaultValue as a fallback
 * only when it is set, and appends Postfix. Convert uses the bound value's text as the key and the
 * converter parameter's text as the default. ConvertBack throws, so only one-way bindings work.
 */
using RalveDex.Revit.SmartBrowser.Wpf.Converters;
using Ac.Mui;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace RalveDex.Revit.SmartBrowser.Wpf.Converters

{
    public class TranslateExtension : MarkupExtension, IValueConverter
    {
        private string _key;
        private string _defaultValue;
        [ConstructorArgument("defaultValue")]
        public string DefaultValue
        {
            get { return _defaultValue; }
            set { _defaultValue =  value; }
        }
        /// <summary>
        /// Defaults to empty, so nothing is appended unless a postfix is given.
        /// </summary>
        string _postfix = "";


        public TranslateExtension()
        {

        }
        public TranslateExtension(string key, string defaultValue)
        {
            _key = key;
            _defaultValue = defaultValue;
        }

        [ConstructorArgument("key")]
        public string  Key
        {
            get { return _key; }
            set { _key = value; }
        }

         [ConstructorArgument("postfix")]
        public string Postfix
        {
            get { return _postfix; }
            set { _postfix = value; }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_defaultValue != null)
            {
                return Localization.GetString(_key, _defaultValue) + _postfix;
            }
            else
            {
                return Localization.GetString(_key) + _postfix;
            }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value or a null parameter throws when ToString is called.
            return Localization.GetString(value.ToString(), parameter.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }


    }
}
