using System.ComponentModel;

namespace RalveDex.Revit.Extentions.CutOpening
{
    /// <summary>The kind of element that cuts a host; the description is its caption key.</summary>
    public enum ElementCategory
    {
        [Description("elementCategoryNone")] None = 0,
        [Description("elementCategoryWall")] Wall,
        [Description("elementCategoryRoundDuct")] RoundDuct,
        [Description("elementCategoryRectangularDuct")] RectangularDuct,
        [Description("elementCategoryOvalDuct")] OvalDuct,
        [Description("elementCategoryPipesHydronic")] PipesHydronic,
        [Description("elementCategoryPipesSanitary")] PipesSanitary,
        [Description("elementCategoryPipesPlumbing")] PipesPlumbing,
        [Description("elementCategoryPipesFireProtection")] PipesFireProtection,
        [Description("elementCategoryPipesOther")] PipesOther,
        [Description("elementCategoryCableTrays")] CableTrays,
        [Description("elementCategoryConduits")] Conduits,
        [Description("elementCategoryBeams")] Beams,
    }

    /// <summary>The shape of an opening; the description is the text written to its shape parameter.</summary>
    public enum OpeningShape
    {
        [Description("Rectangular")] Rectangle = 0,
        [Description("Round")] Round,
    }
}
