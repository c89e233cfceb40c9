/*
 * Contract for finding a parsed beam's cuts: AnalyzeBeamForCuts returns ICut items, guided by the
 * settable ParserRules.
 */
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutTypes;
using RalveDex.GeometryAnalyzer.Models;
using System.Collections.Generic;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutsParser
{
    public interface IChainedCutsParser
    {
        IChainedCutParser ParserRules { get; set; }

        List<ICut> AnalyzeBeamForCuts(IParsedBeam beamM);
    }
}
