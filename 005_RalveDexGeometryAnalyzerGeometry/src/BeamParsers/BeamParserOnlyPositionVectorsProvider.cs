/*
 * Builds a BeamParserOnlyPositionVectors with only two collaborators set, a position vectors
 * calculator and a line-based marking collector; its other properties keep the defaults the class
 * gives them. Each Construct call returns new instances.
 */
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.Repository.Data.Factory.Interfaces;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers
{
    public class BeamParserOnlyPositionVectorsProvider : IFactory<IBeamParser>
    {
        public IBeamParser Construct()
        {
            return new BeamParserOnlyPositionVectors()
            {
                PositionVectorsCalculator = new BeamPositionVectorsCalculator(),
                MarkingCollector = new MarkingInfoPointCollectorLineBased()
            };
        }
    }
}
