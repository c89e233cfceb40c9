/*
 * Generic contract that turns one source of type TFrom into a list of T items.
 */
using RalveDex.GeometryAnalyzer.ValueObjects;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces
{
    public interface IFaceCollector<T, TFrom>
    {
        List<T> CollectFaces(TFrom element);
    }
}
