/*
 * Builds ordered rule chains for parsing cuts: each ChainedParser pairs a predicate over the beam
 * and cut with a cut parser and links to the next rule through Next. CreateWupCutsParser builds
 * twelve rules and needs the document container, which it hands to the front slot parser and to
 * that parser's SlotBoundingProvider. CreateWupCutsParser1 builds nine rules and takes no
 * arguments. Both chains end with a rule whose predicate always returns true, followed by a
 * VoidParser.
 */
using RalveDex.ElementExtentions;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.GeometryParsers.Casts.Interfaces;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutsRecognizer;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.FrontSlotCut;
using RalveDex.GeometryAnalyzer.Models;
using RalveDex.Repository.ConnectionsRepository.Model;
using System;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.Parsers.MachineCutsParsers
{
    /// <summary>
    /// A stateless factory. Each call constructs fresh parser instances, so the chains it returns
    /// share no parser objects.
    /// </summary>
    public static class WupCutsParser
    {
        /// <summary>
        /// The nesting depth gives the rule order. Start and end cuts come first, then the front
        /// slot, end cutout and V end cut checks, then along-side cuts, round openings, rectangular
        /// openings and mortises. The lap and bird-mouth family follows, and the seat parser holds
        /// the always-true last place before the VoidParser.
        /// </summary>
        public static IChainedCutsParser CreateWupCutsParser(DocumentContainer docH)
        {
            // The front slot rule sits directly after the clean cut rule and before the end cutout
            // rule. It receives docH together with a SlotBoundingProvider built on the same docH.
            // The predicate IsPosibleLapOrBirdCutTypeByFaces guards both BirdMouthCutWUP and
            // SeatCutParserWup, so only their position along Next separates those two.
            // BirdMouthCutWUP appears a second time under IsPossibleTwoBirdCuts. Reordering the
            // nesting reorders the predicates along Next.
            IChainedCutsParser wupCutParser = new ChainedCutsParser()
            {
                ParserRules =
                new ChainedParser
                {
                    Predicate = (x, y) => y.Type == Enums.CutType.StartCut || y.Type == Enums.CutType.EndCut,
                    CutParser = new CleanCutParserWUP(),
                    Next = new ChainedParser
                    {
                        Predicate = CutsRecognizeUtils.IsPosibleRotatedAndBeveldFrontSlotOnEndCutTypeByFaces,
                        CutParser = new FrontSlotWupParser(docH, new SlotBoundingProvider(docH)),
                        Next = new ChainedParser
                        {
                            Predicate = CutsRecognizeUtils.IsPosibleCutoutOnEndWup,
                            CutParser = new RectCutoutOnEndParserWup(),
                            Next = new ChainedParser
                            {
                                Predicate = CutsRecognizeUtils.IsPossibleVEndCut,
                                CutParser = new VCutParserFrontBackWup(),
                                Next = new ChainedParser
                                {
                                    Predicate = (x, y) => y.Type == Enums.CutType.AlongSideCut,
                                    CutParser = new AlongSideCutParserWUP(),
                                    Next = new ChainedParser
                                    {
                                        Predicate = CutsRecognizeUtils.IsPosibleRoundOpening,
                                        CutParser = new RoundCutParserGeneral(),
                                        Next = new ChainedParser
                                        {
                                            Predicate = CutsRecognizeUtils.IsPosibleRectangularOpening,
                                            CutParser = new RectHoleCutParserWUP(),
                                            Next = new ChainedParser
                                            {
                                                Predicate = CutsRecognizeUtils.IsPosibleMortise,
                                                CutParser = new MortiseCutParserBTL(),
                                                Next = new ChainedParser
                                                {
                                                    Predicate = CutsRecognizeUtils.IsPosibleLapOrBirdCutTypeByFaces,
                                                    CutParser = new BirdMouthCutWUP(),
                                                    Next = new ChainedParser
                                                    {
                                                        Predicate = CutsRecognizeUtils.IsPosibleLapOrBirdCutTypeByFaces,
                                                        CutParser = new SeatCutParserWup(),
                                                        Next = new ChainedParser
                                                        {
                                                            Predicate = CutsRecognizeUtils.IsPossibleTwoBirdCuts,
                                                            CutParser = new BirdMouthCutWUP(),
                                                            Next = new ChainedParser
                                                            {
                                                                Predicate = (beamM, cutInfo) => true,
                                                                CutParser = new SeatCutParserBTL(new GeneralSeveralSimpleSeatCutsParser()),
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
            };           
            // The caller receives the whole chain through its head rule, stored in ParserRules.
            return wupCutParser;
        }

        /// <summary>
        /// Builds the shorter chain: the same rules in the same relative order, minus the front
        /// slot, end cutout and rectangular opening rules. It therefore needs no document container
        /// and no slot bounding provider.
        /// </summary>
        public static IChainedCutsParser CreateWupCutsParser1()
        {
            // In this chain, cuts of those three shapes meet only the remaining predicates, and
            // the always-true seat rule is the last of them.
            IChainedCutsParser ret = new ChainedCutsParser()
            {
                ParserRules =                        
                    new ChainedParser()
                    {
                        Predicate = (x, y) => y.Type == Enums.CutType.StartCut || y.Type == Enums.CutType.EndCut,
                        CutParser = new CleanCutParserWUP(),
                        Next = new ChainedParser()
                        {
                            Predicate = CutsRecognizeUtils.IsPossibleVEndCut,
                            CutParser = new VCutParserFrontBackWup(),
                            Next = new ChainedParser()
                            {
                                Predicate = (x, y) => y.Type == Enums.CutType.AlongSideCut,
                                CutParser = new AlongSideCutParserWUP(),
                                Next = new ChainedParser()
                                {
                                    Predicate = CutsRecognizeUtils.IsPosibleRoundOpening,
                                    CutParser = new RoundCutParserGeneral(),
                                    Next = new ChainedParser()
                                    {
                                        Predicate = CutsRecognizeUtils.IsPosibleMortise,
                                        CutParser = new MortiseCutParserBTL(),
                                        Next = new ChainedParser()
                                        {
                                            Predicate = CutsRecognizeUtils.IsPosibleLapOrBirdCutTypeByFaces,
                                            CutParser = new BirdMouthCutWUP(),
                                            Next = new ChainedParser()
                                            {
                                                Predicate = CutsRecognizeUtils.IsPosibleLapOrBirdCutTypeByFaces,
                                                CutParser = new SeatCutParserWup(),
                                                Next = new ChainedParser()
                                                {
                                                    Predicate = CutsRecognizeUtils.IsPossibleTwoBirdCuts,
                                                    CutParser = new BirdMouthCutWUP(),
                                                    Next = new ChainedParser()
                                                    {
                                                        Predicate = (beamM, cutInfo) => true,
                                                        CutParser = new SeatCutParserBTL(new GeneralSeveralSimpleSeatCutsParser()),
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
                
            };
            // As in the first factory, the head rule is returned inside a new ChainedCutsParser.
            return ret;
        }
        
    }
}
