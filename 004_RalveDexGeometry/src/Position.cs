/*
 * Combinable bit-flag positions; Undefined means no bits set.
 */
using System;

namespace RalveDex.Geometry
{
    [Flags]
    public enum Position
    {
        Undefined = 0x0,
        Right = 0x1,
        Left = 0x2,
        Bottom = 0x4,
        Top = 0x8,
        Center = 0x10,
    }
}
