/*
 * Shared colours for marking rows in the opening lists, and an immutable colour, caption and
 * description triple used as a legend entry.
 */
using System.Drawing;

namespace RalveDex.Revit.Extentions.Common.Controls
{
    /// <summary>Row colours of the opening lists.</summary>
    public static class GlobalColorValues
    {
        /// <summary>
        /// These are public static fields that are not read-only, so any code can reassign a colour
        /// for every list at once.
        /// </summary>
        public static Color VirtualRowColor = Color.LightGreen;
        public static Color Red = Color.LightCoral;
        public static Color Changed = Color.Orange;
        public static Color SoftBlue = Color.LightSkyBlue;
    }

    /// <summary>A legend entry: a colour with its caption.</summary>
    public class ColorValue
    {
        public ColorValue(Color color, string caption, string description)
        {
            Color = color;
            Caption = caption;
            Description = description;
        }

        public Color Color { get; }
        public string Caption { get; }
        public string Description { get; }
    }
}
