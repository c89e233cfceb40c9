/*
 * Collects all cuts of one parsed beam by passing each of its cut records, in order, to
 * ParserRules and joining every returned list into Cuts.
 */
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutTypes;
using RalveDex.GeometryAnalyzer.Models;
using RalveDex.Utilities;
using RalveDex.Geometry;
using System.Collections.Generic;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutsParser
{
    public class ChainedCutsParser : IChainedCutsParser
    {
        public List<ICut> Cuts { get; set; }
        public IChainedCutParser ParserRules { get ; set; }

        public List<ICut> AnalyzeBeamForCuts(IParsedBeam beamM)
        {
            // Cuts is replaced on each call. A null beam, or a null or empty cut list, gives an
            // empty list. ParserRules is not checked, so it must be set before a beam with cuts is
            // analyzed.
            Cuts = new List<ICut>();
            if(beamM != null && !CollectionUtils.IsNullOrEmptyIList(beamM.Cuts))
            {
                beamM.Cuts.ForEach(x =>
                {
                   Cuts.AddRange(ParserRules.Calculate(beamM, x));
                });
            }
            return Cuts;
        }

    }
}
