// Stand-in for the host program's API (Autodesk.Revit.DB): the enumerations the project's code names.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Only a small subset of Revit's enumeration members is declared in this stub and the enums
    /// below.
    /// </summary>
    public enum BuiltInParameter
    {
        INVALID = -1,
        ALL_MODEL_MANUFACTURER = -1002002,
        WALL_USER_HEIGHT_PARAM = -1001014,
        WALL_BASE_OFFSET = -1001108,
        WALL_STRUCTURAL_SIGNIFICANT = -1001133,
        ALL_MODEL_MARK = -1001203,
        CASEWORK_WIDTH = -1001301,
        CASEWORK_HEIGHT = -1001302,
        CASEWORK_DEPTH = -1001303,
        FAMILY_WIDTH_PARAM = -1001308,
        FAMILY_HEIGHT_PARAM = -1001309,
        FAMILY_ROUGH_WIDTH_PARAM = -1001310,
        FAMILY_ROUGH_HEIGHT_PARAM = -1001311,
        ROOF_ATTR_THICKNESS_PARAM = -1001510,
        RBS_CALCULATED_SIZE = -1140247,
        IFC_GUID = -1019000,
        RBS_REFERENCE_INSULATION_THICKNESS = -1140334,
        RBS_FAMILY_CONTENT_PART_ID = -1140430,
    }

    public enum BuiltInParameterGroup
    {
        INVALID = -1,
        PG_IDENTITY_DATA = -5000100,
        PG_DATA = -5000101,
        PG_ADSK_MODEL_PROPERTIES = -5000223,
    }

    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Walls = -2000011,
        OST_ProjectInformation = -2003101,
        OST_Mass = -2003400,
        OST_Windows = -2000014,
        OST_Doors = -2000023,
        OST_Floors = -2000032,
        OST_Roofs = -2000035,
        OST_Ceilings = -2000038,
        OST_Columns = -2000100,
        OST_GenericModel = -2000151,
        OST_CurtainWallPanels = -2000170,
        OST_StructuralFoundation = -2001300,
        OST_StructuralFraming = -2001320,
        OST_StructuralColumns = -2001330,
        OST_DuctCurves = -2008000,
        OST_DuctAccessory = -2008016,
        OST_PipeCurves = -2008044,
        OST_PipeInsulations = -2008122,
        OST_DuctInsulations = -2008123,
        OST_CableTray = -2008130,
        OST_Conduit = -2008132,
    }

    public enum ParameterType
    {
        Invalid = 0,
        Text = 1,
        Integer = 2,
        Number = 3,
        Length = 4,
        Area = 5,
        Volume = 6,
        Angle = 7,
        URL = 8,
        Material = 9,
        YesNo = 10,
        FamilyType = 21,
    }

    public enum UnitType
    {
        UT_Undefined = -2,
        UT_Custom = -1,
        UT_Length = 0,
        UT_Area = 1,
        UT_Volume = 2,
        UT_Angle = 3,
        UT_Number = 4,
    }

    public enum DisplayUnitType
    {
        DUT_UNDEFINED = -2,
        DUT_CUSTOM = -1,
        DUT_METERS = 0,
        DUT_CENTIMETERS = 1,
        DUT_MILLIMETERS = 2,
        DUT_DECIMAL_FEET = 3,
        DUT_FEET_FRACTIONAL_INCHES = 4,
        DUT_FRACTIONAL_INCHES = 5,
        DUT_DECIMAL_INCHES = 6,
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural = 0, Beam = 1, Brace = 2, Column = 3, Footing = 4, UnknownFraming = 5 }
}
