/*
 * Enumerations for opening pairs: what changed against the model, whether a change inserted or
 * updated a pair, why an element was excluded, and how an opening is sized, recorded and measured.
 * Two extension methods turn an exclude reason or an element category into display text.
 */
using Ac.Mui;
using RalveDex.Revit.Extentions.Common.Enums;
using RalveDex.Revit.Extentions.CutOpening;

namespace RalveDex.Revit.Extentions.Common.Openings
{
    /// <summary>What changed between a stored opening pair and the model.</summary>
    public enum ElementChangeType
    {
        /// <summary>
        /// Members after None take consecutive values from 1, so inserting or reordering a member
        /// changes the number of every member after it.
        /// </summary>
        None = 0,
        Add,
        Delete,
        INVALID,
        InvalidChangeType,
        Unjoin,
        ChangeFamily,
        ChangeForm,
        ChangeHost,
        ChangeCutOffset,
        ChangeDimension,
        ChangeInsulationThickness,
        ChangePosition,
        ChangePositionSize,
        ChangePositionType,
        ChangeMepSystemClassification,
        CHangeMepSystemName,
        ChangeMepSystemTypeName,
        ChangedType,
        ChangedOpeningType,
        ChangedSystemClassification,
        ChangedSystemName,
        ChangedSystemType,
        ChangedConnectedElements,
        CuttingElementChangedDimensions,
        CuttingElementChangedPosition,
        DeletedLinkedFileInstance,
        DeletedLinkedWindow,
        NotConnected,
        NotFoundStructuralHost,
        RepairingNotValidType,
    }

    public enum ElementChangeTypeResult { Inserted, Updated }

    /// <summary>
    /// None is zero, so an unset ExcludeCategory field reads as None.
    /// </summary>
    public enum ExcludeCategory { None = 0, NotFoundInModel, NotSupportedElement }

    /// <summary>
    /// NotExcluded is zero, so a reason that was never set reads as not excluded; the same
    /// numbering rule applies here as in ElementChangeType.
    /// </summary>
    public enum ExcludeReason
    {
        NotExcluded = 0,
        HostIsNotIntersectHostToCut,
        IntersectionPointNotFoundForLocationLine,
        IntersectingCylindrical,
        ParallelToLocationLine,
        HostIsFaceWall,
        IntersectingIntersectingRuledFace,
        IntersectingHorizontalHostNotVertical,
        OpeningIsToSmallByConfiguration,
        NotSupportedCuttingElement,
        CutElementOffsetConfigNotFound,
        DoesNotMeetInterferenceRequirements,
        OffsetInterferenceJoinOpeningsSettingsNotFound,
        NoInterferenceSettings,
        ElementNotFound,
        AlreadyCutBySelectedSetting,
        AlreadyCutBySelectedSettingButOpeningDoesNotIntersectHost,
        OpeningExistsBetweenTwoInterferingElements,
        GetHostError,
        UnexpectedErrorWithErrorMessage,
        CuttingElementNotFound,
        HostElementNotFound,
        CuttingElementNotSupportedInHtmlRead,
        HostElementNotSupportedInHtmlRead,
    }

    /// <summary>
    /// ByOffset is zero and so the value of an unset size type.
    /// </summary>
    public enum OpeningSizeType { ByOffset = 0, DefinedSize }

    public enum OpeningType { Added = 0, Exported }

    /// <summary>From which zero an opening's elevation is measured.</summary>
    public enum CalculationSystem { Project = 0, Shared, Level }

    /// <summary>Which point of the opening its elevation gives.</summary>
    public enum CalculationType { Bottom = 0, Center, Top }

    public static class OpeningEnumExtensions
    {
        /// <summary>
        /// The message is looked up in GlobalParametersOpenings by the reason itself, not read from
        /// an attribute on the member.
        /// </summary>
        public static string GetMultilanguageString(this ExcludeReason reason) => GlobalParametersOpenings.GetExcludeReasonMessage(reason);

        /// <summary>
        /// Translates the category through Localization.GetString, keyed by what GetDescription
        /// returns for it; the ElementCategory members carry keys such as elementCategoryWall in
        /// their Description attributes.
        /// </summary>
        public static string GetMultilanguageString(this ElementCategory category) => Localization.GetString(category.GetDescription());
    }
}
