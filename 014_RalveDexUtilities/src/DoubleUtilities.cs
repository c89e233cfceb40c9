using System;

namespace RalveDex.Utilities
{
    /// <summary>
    /// Compares lengths in internal units within a fixed tolerance.
    /// </summary>
    public static partial class DoubleUtilities
    {
        public const double Tolerance = 1e-6;

        public static bool IsDoublesEqual(double a, double b) => Math.Abs(a - b) < Tolerance;

        public static bool IsLessOrEqual(double a, double b) => a < b || IsDoublesEqual(a, b);

        public static bool IsMoreOrEqual(double a, double b) => a > b || IsDoublesEqual(a, b);
    }
}
