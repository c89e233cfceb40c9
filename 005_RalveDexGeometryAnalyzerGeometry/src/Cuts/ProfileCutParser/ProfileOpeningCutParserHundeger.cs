using RalveDex.GeometryAnalyzer.Enums;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.Models;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.ProfileCutParser
{
    /// <summary>A cut with curved faces, measured on its position with its outline on the main face.</summary>
    public class ProfileOpeningCutParserHundeger : MeasuredCutParser
    {
        protected override CutType Type(CutInfo cut) => CutType.ProfileOpening;

        protected override FaceInfo ReferenceFace(IParsedBeam beam, CutInfo cut) => null;
    }
}
