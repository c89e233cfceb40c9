using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutTypes;
using RalveDex.GeometryAnalyzer.Models;
using System;
using System.Collections.Generic;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.Cuts
{
    /// <summary>Turns one recognised cut into machine operations.</summary>
    public interface ICutParser
    {
        List<ICut> Calculate(IParsedBeam beam, CutInfo cut);
    }

    /// <summary>A link of a recogniser chain.</summary>
    public interface IChainedCutParser
    {
        List<ICut> Calculate(IParsedBeam beam, CutInfo cut);
    }

    /// <summary>Hands the cut to its parser when the predicate matches, else to the next link.</summary>
    public class ChainedParser : IChainedCutParser
    {
        public Func<IParsedBeam, CutInfo, bool> Predicate { get; set; }
        public ICutParser CutParser { get; set; }
        public IChainedCutParser Next { get; set; }

        public List<ICut> Calculate(IParsedBeam beam, CutInfo cut) =>
            Predicate(beam, cut) ? CutParser.Calculate(beam, cut) : Next.Calculate(beam, cut);
    }

    /// <summary>The end of a chain: a cut no link took gives no operation.</summary>
    public class VoidParser : IChainedCutParser
    {
        public List<ICut> Calculate(IParsedBeam beam, CutInfo cut) => new List<ICut>();
    }
}
