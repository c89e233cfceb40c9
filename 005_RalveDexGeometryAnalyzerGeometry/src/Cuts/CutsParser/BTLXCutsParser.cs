/*
 * Assembles the BTLX cut-recognition chain. It is a ChainedCutsParser whose ParserRules holds a
 * singly linked list of ChainedParser links, each pairing a Predicate with a CutParser and
 * pointing to its Next link, and the list ends in a VoidParser. Seventeen predicate links are
 * nested inline, so the depth of nesting gives their order in the sequence. The chain mixes BTL-,
 * BTLx- and Hundegger-named cut parsers. Its predicates come in the same order as those in
 * HundeggerCutsParser up to and including the several-bird-cuts link.
 */
using RalveDex.GeometryAnalyzer.Enums;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutsRecognizer;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.DovtailCut;
using RalveDex.GeometryAnalyzer.Models;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutsParser
{
    /// <summary>
    /// The class is static and keeps no state; every call to CreateBTLXCutsParser builds a new,
    /// independent chain of links and parsers.
    /// </summary>
    public static class BTLXCutsParser
    {
        /// <summary>
        /// Each predicate takes two arguments. The inline lambdas read only the second argument's
        /// Type, so the clean-cut and along-side links are selected by the CutType already assigned
        /// to the cut. Every other link delegates to a static recognizer method from
        /// CutsRecognizeUtils, DovtailTenonCut, DovtailMortiseCut or
        /// HipValleyBirdMouthCutHundegger.
        /// </summary>
        public static IChainedCutsParser CreateBTLXCutsParser()
        {
            // The chain is attached through ParserRules after the ChainedCutsParser is
            // constructed; nothing else on it is configured here.
            var chainedParser = new ChainedCutsParser();
            // IsPosibleLapOrBirdCutTypeByFaces appears twice. Its first link uses
            // BirdMouthCutBTLx; its second, after the bird's-mouth-on-edge link and wrapped in a
            // lambda, uses a SeatCutParserBTL. BirdMouthCutBTLx fills four links, and only the
            // on-edge one sets CorrectPosition to false. The two SeatCutParserBTL instances differ
            // only in the center-face delegate passed to their constructors: CenterFaceByGrouping
            // for rotated seat cuts and CenterFaceByPerpendcularFace for the lap-or-bird link.
            chainedParser.ParserRules = new ChainedParser()
            {
                Predicate = (x, y) => y.Type == CutType.StartCut || y.Type == CutType.EndCut,
                CutParser = new CleanCutParserHundegger(),
                Next = new ChainedParser()
                {
                    Predicate = DovtailTenonCut.IsPossibleDovtailTenonCuts,
                    CutParser = new DovtailTenonCut(),
                    Next = new ChainedParser()
                    {
                        Predicate = DovtailMortiseCut.IsPossibleDovtailMortiseCuts,
                        CutParser = new DovtailMortiseCut(),
                        Next = new ChainedParser()
                        {
                            Predicate = (x, y) => y.Type == CutType.AlongSideCut,
                            CutParser = new AlongSideCutParser(),
                            Next = new ChainedParser()
                            {
                                Predicate = CutsRecognizeUtils.IsPosibleRoundOpening,
                                CutParser = new RoundCutParserHundegger(),
                                Next = new ChainedParser()
                                {
                                    Predicate = CutsRecognizeUtils.IsPosibleRectangularOpening,
                                    CutParser = new RectHoleCutParserBTL(),
                                    Next = new ChainedParser()
                                    {
                                        Predicate = CutsRecognizeUtils.IsPosibleHousingCutTypeByFaces,
                                        CutParser = new HousingCutParserBTL(),
                                        Next = new ChainedParser()
                                        {
                                            Predicate = CutsRecognizeUtils.IsPosibleMortise,
                                            CutParser = new MortiseCutParserBTL(),
                                            Next = new ChainedParser()
                                            {
                                                Predicate = CutsRecognizeUtils.IsPossibleVEndCut,
                                                CutParser = new VCutParserFrontBackBTLX(),
                                                Next = new ChainedParser()
                                                {
                                                    Predicate = CutsRecognizeUtils.IsPossibleOneSidedBirdMouthHipValleyCut,
                                                    CutParser = new HipValleyOneSideBirdMouthCutHundegger(),
                                                    Next = new ChainedParser()
                                                    {
                                                        Predicate = HipValleyBirdMouthCutHundegger.BirdMouthHipValleyPossible,
                                                        CutParser = new HipValleyBirdMouthCutHundegger(),
                                                        Next = new ChainedParser()
                                                        {
                                                            Predicate = CutsRecognizeUtils.IsPosibleRotatedSeatCut,
                                                            CutParser = new SeatCutParserBTL(GeneralSeatCutParser.CenterFaceByGrouping),
                                                            Next = new ChainedParser()
                                                            {
                                                                Predicate = CutsRecognizeUtils.IsPosibleLapOrBirdCutTypeByFaces,
                                                                CutParser = new BirdMouthCutBTLx(),
                                                                Next = new ChainedParser()
                                                                {
                                                                    Predicate = CutsRecognizeUtils.IsPossibleBirdMouthOnEdge,
                                                                    CutParser = new BirdMouthCutBTLx() { CorrectPosition = false },
                                                                    Next = new ChainedParser()
                                                                    {
                                                                        Predicate = (x, y) => CutsRecognizeUtils.IsPosibleLapOrBirdCutTypeByFaces(x, y),
                                                                        CutParser = new SeatCutParserBTL((faces, plane) => GeneralSeatCutParser.CenterFaceByPerpendcularFace(faces, plane)),
                                                                        Next = new ChainedParser()
                                                                        {
                                                                            Predicate = CutsRecognizeUtils.IsPossibleTwoBirdCuts,
                                                                            CutParser = new BirdMouthCutBTLx(),
                                                                            Next = new ChainedParser()
                                                                            {
                                                                                Predicate = CutsRecognizeUtils.IsPossibleSeveralBirdCuts,
                                                                                CutParser = new BirdMouthCutBTLx(),
                                                                                Next = new VoidParser()
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            };

            // The caller receives the chain only through the IChainedCutsParser interface.
            return chainedParser;
        }
    }

}
