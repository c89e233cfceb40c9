/*
 * Assembles a shorter cut-recognition chain from WUP-, BTL- and Hundegger-named parsers. The links
 * are created bottom-up, from the VoidParser terminal back to the clean-cut head, because each
 * ChainedParser's Next variable must already be declared when its initializer refers to it. The
 * head is then stored in ParserRules. Compared with the other two chains, it has no dovetail, V
 * end, hip-valley, rotated-seat, edge bird's-mouth, several-bird or profile links.
 */
using RalveDex.GeometryAnalyzer.Enums;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutsRecognizer;
using RalveDex.GeometryAnalyzer.Models;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutsParser
{
    public static class WupCutsParser
    {
        /// <summary>
        /// The chain is clean cut, along-side cut, round hole, rectangular hole, housing cut, mortise,
        /// bird's mouth, seat cut, two bird cuts, then the void parser. The rectangularHole and
        /// housingCut links are reached from the round hole link.
        /// </summary>
        public static IChainedCutsParser CreateWupCutsParser()
        {
            var chainedParser = new ChainedCutsParser();
            // A single VoidParser instance ends the chain and is referenced only by birdMouthWup.
            IChainedCutParser voidParser = new VoidParser();
            // BirdMouthCutWUP serves two links, this two-bird-cuts link and birdMouth, and each
            // gets its own instance.
            IChainedCutParser birdMouthWup = new ChainedParser()
            {
                Predicate = CutsRecognizeUtils.IsPossibleTwoBirdCuts,
                CutParser = new BirdMouthCutWUP(),
                Next = voidParser
            };

            // seatCut and birdMouth share the IsPosibleLapOrBirdCutTypeByFaces predicate, and
            // birdMouth comes before seatCut in the sequence.
            IChainedCutParser seatCut = new ChainedParser()
            {
                Predicate = CutsRecognizeUtils.IsPosibleLapOrBirdCutTypeByFaces,
                CutParser = new SeatCutParserWup(),
                Next = birdMouthWup
            };

            IChainedCutParser birdMouth = new ChainedParser()
            {
                Predicate = CutsRecognizeUtils.IsPosibleLapOrBirdCutTypeByFaces,
                CutParser = new BirdMouthCutWUP(),
                Next = seatCut
            };

            // The mortise, housing and rectangular-hole links reuse the BTL parsers, and roundHole
            // reuses RoundCutParserHundegger.
            IChainedCutParser mortiseCut = new ChainedParser()
            {
                Predicate = CutsRecognizeUtils.IsPosibleMortise,
                CutParser = new MortiseCutParserBTL(),
                Next = birdMouth
            };

            IChainedCutParser housingCut = new ChainedParser()
            {
                Predicate = CutsRecognizeUtils.IsPosibleHousingCutTypeByFaces,
                CutParser = new HousingCutParserBTL(),
                Next = mortiseCut
            };

            IChainedCutParser rectangularHole = new ChainedParser()
            {
                Predicate = CutsRecognizeUtils.IsPosibleRectangularOpening,
                CutParser = new RectHoleCutParserBTL(),
                Next = housingCut
            };

            IChainedCutParser roundHole = new ChainedParser()
            {
                Predicate = CutsRecognizeUtils.IsPosibleRoundOpening,
                CutParser = new RoundCutParserHundegger(),
                Next = rectangularHole
            };

            IChainedCutParser alongSideCut = new ChainedParser()
            {
                Predicate = (x, y) => y.Type == CutType.AlongSideCut,
                CutParser = new AlongSideCutParserWUP(),
                Next = roundHole
            };

            IChainedCutParser cleanCut = new ChainedParser()
            {
                Predicate = (x, y) => y.Type == CutType.StartCut || y.Type == CutType.EndCut,
                CutParser = new CleanCutParserWUP(),
                Next = alongSideCut
            };

            // Only the head is stored; every other link is reached from cleanCut through Next.
            chainedParser.ParserRules = cleanCut; 


            return chainedParser;
        }
    }

}
