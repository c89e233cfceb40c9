/*
 * Carries three settings together: an insulation thickness taken from configuration, an
 * intersection offset tolerance and an auto-join flag; the parameterless constructor leaves them
 * at zero and false.
 */
namespace RalveDex.Revit.Extentions.CutOpening
{
    namespace HelperClasses
    {
        public class JoineryData
        {
            public JoineryData()
            {
            }

            public JoineryData(double insulationThicknessByConfiguration, double intersectionOffsetTollerance, bool autoJoin)
            {
                InsulationThicknessByConfig = insulationThicknessByConfiguration;
                IntersectionOffsetTollerance = intersectionOffsetTollerance;
                AutoJoin = autoJoin;
            }

            public double InsulationThicknessByConfig;
            public double IntersectionOffsetTollerance;
            public bool AutoJoin;
        }
    }
}
