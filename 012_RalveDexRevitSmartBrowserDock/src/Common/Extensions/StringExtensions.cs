/*
 * String helpers for search and display: containment and equality with a chosen comparison, a date
 * check, and splitting run-together words with spaces.
 */
namespace RalveDex.Revit.SmartBrowserDock.Common.Extensions
{
    using System;
    using System.Text;

    public static class StringExtensions
    {
        public static bool Contains(this string source, string toCheck, StringComparison comparison)
        {
            // A null search term counts as not found instead of throwing.
            if (toCheck == null)
            {
                return false;
            }

            return source.IndexOf(toCheck, comparison) >= 0;
        }

        public static bool CaseNotSensitiveEquality(this string source, string other)
        {
            return source.Equals(other, StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool IsValidDate(this string source)
        {
            DateTime date;
            // Parses with the current culture's formats, so the same text can pass on one machine
            // and fail on another.
            return DateTime.TryParse(source, out date);
        }

        public static string AddSpacesBeforeUppers(this string source)
        {
            // A null source throws here.
            if (source.Length == 0)
            {
                return source;
            }

            var stringBuilder = new StringBuilder(source.Length);
            // The first character is copied unchecked, so no space is put in front: MyFileName
            // gives My File Name, and ABC gives A B C.
            stringBuilder.Append(source[0]);

            for (var i = 1; i < source.Length; i++)
            {
                if (char.IsUpper(source[i]))
                {
                    stringBuilder.Append(' ');
                }

                stringBuilder.Append(source[i]);
            }

            return stringBuilder.ToString();
        }
    }
}
