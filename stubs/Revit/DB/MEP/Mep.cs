// Stand-in for the host program's API (Autodesk.Revit.DB MEP classes): ducts, pipes, cable trays, conduits,
// their connectors and systems, as plain records that callers fill.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum ConnectorProfileType { Invalid = -1, Round = 0, Rectangular = 1, Oval = 2 }

    public enum Domain { DomainUndefined = 0, DomainHvac = 1, DomainElectrical = 2, DomainPiping = 3, DomainCableTrayConduit = 4 }

    public partial class Connector
    {
        public XYZ Origin { get; set; }
        public ConnectorProfileType Shape { get; set; } = ConnectorProfileType.Round;
        public double Width { get; set; }
        public double Height { get; set; }
        /// <summary>
        /// Radius, Width and Height return whatever was stored, whatever the Shape is. Revit throws
        /// on Radius for a connector that is not round, and on Width or Height for one that is
        /// round.
        /// </summary>
        public double Radius { get; set; }
        public Domain Domain { get; set; }
        public Transform CoordinateSystem { get; set; } = Transform.Identity;
        public Element Owner { get; set; }
        public bool IsConnected => AllRefs.Size > 0;
        public ConnectorSet AllRefs { get; } = new ConnectorSet();
        public MEPSystem MEPSystem { get; set; }
        public void ConnectTo(Connector other) { AllRefs.Insert(other); other.AllRefs.Insert(this); }
    }

    public partial class ConnectorSet : IEnumerable
    {
        readonly List<Connector> _items = new List<Connector>();
        public int Size => _items.Count;
        public bool IsEmpty => _items.Count == 0;
        public void Insert(Connector c) { if (!_items.Contains(c)) _items.Add(c); }
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public partial class ConnectorManager
    {
        public ConnectorManager(Element owner) { Owner = owner; }
        public Element Owner { get; }
        public ConnectorSet Connectors { get; } = new ConnectorSet();
        /// <summary>
        /// Revit's ConnectorManager has no Add. This stub method claims the connector for the owner
        /// and keeps a connector only once.
        /// </summary>
        public Connector Add(Connector c) { c.Owner = Owner; Connectors.Insert(c); return c; }
    }

    public partial class MEPSystem : Element { }

    public partial class MEPCurveType : ElementType { }

    public partial class MEPCurve : HostObject
    {
        ConnectorManager _connectorManager;
        public ConnectorManager ConnectorManager => _connectorManager ?? (_connectorManager = new ConnectorManager(this));
        public double Diameter { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public MEPSystem MEPSystem { get; set; }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public enum DuctSystemType { UndefinedSystemType = 0, SupplyAir = 1, ReturnAir = 2, ExhaustAir = 3, Fitting = 4, Global = 5, OtherAir = 6 }

    public partial class MechanicalSystem : MEPSystem
    {
        public DuctSystemType SystemType { get; set; }
    }

    public partial class Duct : MEPCurve { }

    public partial class Space : Element { }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public enum PipeSystemType
    {
        UndefinedSystemType = 0, SupplyHydronic = 7, ReturnHydronic = 8, Sanitary = 16, Vent = 17, Storm = 18,
        DomesticHotWater = 19, DomesticColdWater = 20, Recirculation = 21, OtherPipe = 22, FireProtectWet = 23,
        FireProtectDry = 24, FireProtectPreaction = 25, FireProtectOther = 26, Fitting = 27, Global = 28,
    }

    public partial class PipingSystem : MEPSystem
    {
        public PipeSystemType SystemType { get; set; }
    }

    public partial class Pipe : MEPCurve { }
}

namespace Autodesk.Revit.DB.Electrical
{
    public partial class CableTray : MEPCurve { }
    public partial class Conduit : MEPCurve { }
}

namespace Autodesk.Revit.DB
{
    public partial class FamilyInstance
    {
        public Mechanical.Space Space { get; set; }
    }
}
