namespace RalveDex.GeometryAnalyzer.Enums
{
    public enum CutType
    {
        None,
        StartCut,
        EndCut,
        AlongSideCut,
        DovtailTenon,
        DovtailMortise,
        RectangularOpening,
        RoundOpening,
        RoundHole,
        RectangularHole,
        EndSlotCutout,
        RectangularCutout,
        Housing,
        Mortise,
        VCut,
        BirdMouth,
        HipValleyBirdMouth,
        SeatCut,
        ProfileOpening,
    }
}
