/*
 * Builds a BeamParserOnlyPositionVectors and fills six of its collaborator properties through an
 * object initializer: the position vectors calculator, joined solid extraction, face collection
 * with joined faces, bounding planes, bounding faces and a cuts precollector. Each Construct call
 * returns a new parser with new collaborator instances.
 */
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.Repository.Data.Factory.Interfaces;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers
{
    public class BeamParserHundeggerProvider : IFactory<IBeamParser>
    {
        public IBeamParser Construct()
        {
            return new BeamParserOnlyPositionVectors()
            {
                PositionVectorsCalculator = new BeamPositionVectorsCalculator(),
                SolidsExtractor = new JoinedSolidExtractor(),
                BeamFacesCollector = new FaceInfoCollectorWithJoinedFacesCollector(),
                BoundaryPlanesParser = new BoundingPlanesParser(),
                BoundaryFacesParser = new BoundingFacesParser(),
                InitialCutsCollector = new CutsPrecollector(),
            };
        }
    }
}
