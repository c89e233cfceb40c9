/*
 * Assembles the cut-recognition chain built from Hundegger-named parsers. It is a
 * ChainedCutsParser whose ParserRules holds eighteen nested ChainedParser links, each a Predicate,
 * a CutParser and a Next link, closed by a VoidParser. Its predicates follow the same order as
 * those in BTLXCutsParser, plus one extra link for profile openings placed last before the
 * VoidParser. Fifteen of the eighteen links attach parsers whose names carry Hundegger or
 * Hundeger. The dovetail tenon, dovetail mortise and along-side links are the three that do not.
 */
using RalveDex.GeometryAnalyzer.Enums;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutsRecognizer;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.DovtailCut;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.ProfileCutParser;
using RalveDex.GeometryAnalyzer.Models;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutsParser
{
    /// <summary>
    /// The class is static and keeps no state; each call builds new link and parser instances, so
    /// two callers never receive the same chain.
    /// </summary>
    public static class HundeggerCutsParser
    {
        /// <summary>
        /// The clean-cut, dovetail, along-side and both hip-valley links use the same parser
        /// classes as BTLXCutsParser. The round, rectangular, housing, mortise and V end links swap
        /// in RoundCutParserHundeggerWithLeftRight, RectHoleCutParserHundeggerWithAngle,
        /// HousingCutParserHundegger, MortiseCutParserHundegger and VCutParserFrontBackHundegger.
        /// </summary>
        public static IChainedCutsParser CreateHundeggerCutsParser()
        {
            // The two inline lambdas in the chain read only the second argument's Type; the other
            // predicates are static recognizer methods passed as method groups.
            var chainedParser = new ChainedCutsParser();
            // Where BTLXCutsParser passes a center-face delegate to SeatCutParserBTL, this chain
            // uses RotatedSeatCutParserHundegger for rotated seats. For the second lap-or-bird
            // link it uses a parameterless SeatCutParserHundegger, with the predicate passed as a
            // method group instead of a lambda. BirdMouthCutHundegger fills four links, and only
            // the bird's-mouth-on-edge link turns CorrectPosition off. The profile-opening link is
            // the only one whose parser comes from the ProfileCutParser namespace, which is why
            // this file imports that namespace and BTLXCutsParser does not.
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
                            Predicate =  (x, y) => y.Type == CutType.AlongSideCut,
                            CutParser = new AlongSideCutParser(),
                            Next = new ChainedParser()
                            {
                                Predicate = CutsRecognizeUtils.IsPosibleRoundOpening,
                                CutParser = new RoundCutParserHundeggerWithLeftRight(),
                                Next = new ChainedParser()
                                {
                                    Predicate = CutsRecognizeUtils.IsPosibleRectangularOpening,
                                    CutParser = new RectHoleCutParserHundeggerWithAngle(),
                                    Next = new ChainedParser()
                                    {
                                        Predicate = CutsRecognizeUtils.IsPosibleHousingCutTypeByFaces,
                                        CutParser = new HousingCutParserHundegger(),
                                        Next = new ChainedParser()
                                        {
                                            Predicate = CutsRecognizeUtils.IsPosibleMortise,
                                            CutParser = new MortiseCutParserHundegger(),
                                            Next = new ChainedParser()
                                            {
                                                Predicate = CutsRecognizeUtils.IsPossibleVEndCut,
                                                CutParser = new VCutParserFrontBackHundegger(),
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
                                                            CutParser = new RotatedSeatCutParserHundegger(),
                                                            Next = new ChainedParser()
                                                            {
                                                                Predicate = CutsRecognizeUtils.IsPosibleLapOrBirdCutTypeByFaces,
                                                                CutParser = new BirdMouthCutHundegger(),
                                                                Next = new ChainedParser()
                                                                {
                                                                    Predicate = CutsRecognizeUtils.IsPossibleBirdMouthOnEdge,
                                                                    CutParser = new BirdMouthCutHundegger() { CorrectPosition = false },
                                                                    Next = new ChainedParser()
                                                                    {
                                                                        Predicate = CutsRecognizeUtils.IsPosibleLapOrBirdCutTypeByFaces,
                                                                        CutParser = new SeatCutParserHundegger(),
                                                                        Next = new ChainedParser()
                                                                        {
                                                                            Predicate = CutsRecognizeUtils.IsPossibleTwoBirdCuts,
                                                                            CutParser = new BirdMouthCutHundegger(),
                                                                            Next = new ChainedParser()
                                                                            {
                                                                                Predicate = CutsRecognizeUtils.IsPossibleSeveralBirdCuts,
                                                                                CutParser = new BirdMouthCutHundegger(),
                                                                                Next = new ChainedParser()
                                                                                {
                                                                                    Predicate = CutsRecognizeUtils.IsPosibleProfileOpening,
                                                                                    CutParser = new ProfileOpeningCutParserHundeger(),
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
                }
            };

            // The caller receives the chain only through the IChainedCutsParser interface.
            return chainedParser;
        }
    }

}
