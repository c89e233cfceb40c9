/*
 * Helpers over MEP elements in the host API: reading the system an MEP curve belongs to, listing,
 * sizing and comparing connectors, and stepping from an element to the curves joined to it.
 * GetConnectors is the shared entry point. It takes the connector manager of a curve, or of a
 * family instance's MEP model, and gives an empty list for anything else, so every other method
 * treats such elements as having no connectors. The system readers give empty strings or
 * UndefinedSystemType rather than null. The damper helpers follow AllRefs one connection out and
 * pass over at most one fitting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace RalveDex.MepUtils
{
    public static partial class MepSystemUtils
    {
        /// <summary>
        /// Only MEP curves yield a system; family instances such as fittings give null here, so the
        /// public readers fall back to their empty values.
        /// </summary>
        static MEPSystem GetSystem(Element element) => (element as MEPCurve)?.MEPSystem;

        /// <summary>The classification of the element's duct or piping system; "" without a system.</summary>
        public static string GetSystemClassification(Element element)
        {
            var system = GetSystem(element);
            // PipingSystem is tested before MechanicalSystem; each has its own SystemType enum,
            // whose member name is returned.
            if (system is PipingSystem piping) return piping.SystemType.ToString();
            if (system is MechanicalSystem mechanical) return mechanical.SystemType.ToString();
            return string.Empty;
        }

        public static string GetSystemName(Element element) => GetSystem(element)?.Name ?? string.Empty;

        public static string GetSystemTypeName(Element element)
        {
            var system = GetSystem(element);
            // The system type is a separate element, looked up by GetTypeId in the system's
            // document; any null step ends in "".
            return system?.Document?.GetElement(system.GetTypeId())?.Name ?? string.Empty;
        }

        public static PipeSystemType GetPipeSystemType(Element element) =>
            (GetSystem(element) as PipingSystem)?.SystemType ?? PipeSystemType.UndefinedSystemType;
    }

    public static partial class ConnectorUtils
    {
        public static List<Connector> GetConnectors(Element element)
        {
            // Curves carry the manager directly, family instances through MEPModel, which can be
            // null, and then the list is empty.
            var manager = (element as MEPCurve)?.ConnectorManager ?? (element as FamilyInstance)?.MEPModel?.ConnectorManager;
            return manager == null ? new List<Connector>() : manager.Connectors.Cast<Connector>().ToList();
        }

        /// <summary>
        /// Area used only for ordering: round gives πr², any other shape width × height. For
        /// example, radius 0.5 gives about 0.785, while a 1 × 0.5 rectangle gives 0.5, so the round
        /// connector ranks first.
        /// </summary>
        static double Size(Connector c) => c.Shape == ConnectorProfileType.Round ? Math.PI * c.Radius * c.Radius : c.Width * c.Height;

        /// <summary>
        /// Equal only when the shapes match and radius, width and height each differ by less than
        /// 1e-6 in internal units.
        /// </summary>
        static bool SameSize(Connector a, Connector b) =>
            a.Shape == b.Shape && Math.Abs(a.Radius - b.Radius) < 1e-6 && Math.Abs(a.Width - b.Width) < 1e-6 && Math.Abs(a.Height - b.Height) < 1e-6;

        /// <summary>The largest connector (by section area) of the curves.</summary>
        public static Connector GetBiggestConnectorForSizeFromMepCurves(List<MEPCurve> mepCurves) =>
            mepCurves?.Where(c => c != null).SelectMany(c => GetConnectors(c)).OrderByDescending(Size).FirstOrDefault();

        /// <summary>
        /// All is true on an empty list, so no connectors count as equal.
        /// </summary>
        public static bool AreDimentionsEqualByMepCurveConnector(Connector mepCurveConnector, List<Connector> connectors) =>
            connectors.All(c => SameSize(c, mepCurveConnector));

        /// <summary>Gives every connector the curve connector's size; true when any of them changed.</summary>
        public static bool SetDimmensionsByMepCurveConnector(Connector mepCurveConnector, List<Connector> connectors)
        {
            var changed = false;
            // Only connectors that differ are written, so a set that already matches leaves
            // changed false.
            foreach (var c in connectors.Where(c => !SameSize(c, mepCurveConnector)))
            {
                c.Radius = mepCurveConnector.Radius;
                c.Width = mepCurveConnector.Width;
                c.Height = mepCurveConnector.Height;
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// A null curve connector gives false without touching the instance.
        /// </summary>
        public static bool SetDimentionsByMepCurveConnector(FamilyInstance instance, Connector mepCurveConnector) =>
            mepCurveConnector != null && SetDimmensionsByMepCurveConnector(mepCurveConnector, GetConnectors(instance));

        /// <summary>The line between the element's two connectors; null unless it has exactly two apart.</summary>
        public static Line GetLineBetweenTwoConnector(Element element)
        {
            var connectors = GetConnectors(element);
            // A bound line needs two distinct points, so coincident origins give null instead of
            // calling CreateBound.
            if (connectors.Count != 2 || connectors[0].Origin.IsAlmostEqualTo(connectors[1].Origin)) return null;
            return Line.CreateBound(connectors[0].Origin, connectors[1].Origin);
        }

        /// <summary>
        /// OrderBy is stable, so on equal distances the first connector in the list wins; a null or
        /// empty list gives null.
        /// </summary>
        public static Connector GetConnectorNearest(List<Connector> connectors, XYZ point) =>
            connectors?.OrderBy(c => c.Origin.DistanceTo(point)).FirstOrDefault();
    }

    public static partial class DamperUtils
    {
        /// <summary>
        /// Owner of the first reference that belongs to another element; references owned by the
        /// connector's own element are skipped.
        /// </summary>
        static Element ConnectedOwner(Connector connector) =>
            connector.AllRefs.Cast<Connector>().Select(r => r.Owner).FirstOrDefault(o => o != null && o != connector.Owner);

        /// <summary>For an element with two connectors, the curves joined at each end (a fitting between is
        /// passed over); empty otherwise.</summary>
        public static List<MEPCurve> GetStartAndEndMepCurvesForElementWith2Connectors(Element element)
        {
            var connectors = ConnectorUtils.GetConnectors(element);
            if (connectors.Count != 2) return new List<MEPCurve>();
            // One entry per connector that reaches a curve, in connector order, so the list can
            // hold zero, one or two curves, and both may be the same curve.
            return connectors.Select(c => GetMepCurveAndIntermediateFittingForConnector(c).OfType<MEPCurve>().FirstOrDefault())
                .Where(c => c != null).ToList();
        }

        /// <summary>The element joined at the connector: a curve, or a fitting followed by the curve behind it.</summary>
        public static List<Element> GetMepCurveAndIntermediateFittingForConnector(Connector connector)
        {
            var result = new List<Element>();
            var owner = connector == null ? null : ConnectedOwner(connector);
            if (owner == null) return result;
            result.Add(owner);
            if (!(owner is MEPCurve))
            {
                // On a fitting, its far connectors are those not joined to the starting connector;
                // the first of them that leads to a curve gives that curve.
                var far = ConnectorUtils.GetConnectors(owner).Where(c => !c.AllRefs.Cast<Connector>().Contains(connector))
                    .Select(ConnectedOwner).OfType<MEPCurve>().FirstOrDefault();
                if (far != null) result.Add(far);
            }
            return result;
        }
    }
}
