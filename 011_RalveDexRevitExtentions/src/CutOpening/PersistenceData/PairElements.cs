using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using RalveDex.ElementExtentions;
using RalveDex.ElementUtils.StorageClasses;
using RalveDex.Geometry;
using RalveDex.MepUtils;
using RalveDex.Revit.Extentions.IFC;
using RalveDex.Revit.Extentions.MEP.Common;
using RalveDex.Utilities;

namespace RalveDex.Revit.Extentions.CutOpening.PersistenceData
{
    /// <summary>A category by id and name, kept in XML; two infos with one id are the same category.</summary>
    public class CategoryInfo
    {
        public CategoryInfo() { }
        public CategoryInfo(Category category) { if (category != null) { Id = category.Id.IntegerValue; Name = category.Name; } }
        public int Id { get; set; } = -1;
        public string Name { get; set; } = "";
        public override bool Equals(object obj) => obj is CategoryInfo other && other.Id == Id;
        public override int GetHashCode() => Id;
    }

    /// <summary>A document an interference report names, with the link instance that shows it in the project.</summary>
    public class DocumentInfo
    {
        public Document document;
        public RevitLinkInstance linkInstance;
    }

    /// <summary>The host side of a pair: the element the opening is cut into.</summary>
    public class HostElement
    {
        public HostElement() { }
        public HostElement(Element host)
        {
            oElement = host;
            if (host != null) { GUID = host.UniqueId; Id = host.Id.IntegerValue; RvtFileName = host.Document?.Title; }
        }
        public HostElement(Element host, DocumentInfo hostDocument) : this(host) { }

        [XmlIgnore]
        public Element oElement;
        public string GUID { get; set; }
        public int Id { get; set; } = -1;
        public int OriginalId { get; set; } = -1;
        public string PairGuid { get; set; }
        public string RvtFileName { get; set; }
    }

    /// <summary>The cutting side of a pair: the duct, pipe, tray, conduit, beam or window that needs an opening.</summary>
    public class CuttingElement
    {
        public CuttingElement() { }
        public CuttingElement(Element element)
        {
            oElement = element;
            if (element == null) return;
            GUID = element.UniqueId;
            Id = element.Id.IntegerValue;
            Category = new CategoryInfo(element.Category);
            RvtFileName = element.Document?.Title;
            var curve = element.GetLocationCurveCurve();
            if (curve != null) LocationLine = new LinePoints(curve);
            ProfileShape = (int)HangersManager.GetShape(element, true);
            AssignMepSystemData();
        }
        public CuttingElement(Element element, DocumentInfo document) : this(element)
        {
            LinkedDocInstancesGUID = document?.linkInstance?.UniqueId;
            if (document?.linkInstance != null && LocationLine?.GetGeometryLine() is Line line)
                LocationLine = new LinePoints(line.CreateTransformed(document.linkInstance.GetTransform()));
        }

        [XmlIgnore]
        public Element oElement;
        public string GUID { get; set; }
        public int Id { get; set; } = -1;
        public string PairGuid { get; set; }
        public string RvtFileName { get; set; }
        public string LinkedDocInstancesGUID { get; set; }
        /// <summary>For a damper pair: the duct the damper sits on.</summary>
        public HostElement HostElement { get; set; }
        public CategoryInfo Category { get; set; } = new CategoryInfo();
        public ElementCategory ElementCategory { get; set; }
        public string CutCategoryName { get; set; }
        public LinePoints LocationLine { get; set; }
        public int ProfileShape { get; set; } = (int)ConnectorProfileType.Invalid;
        public double InsulationThickness { get; set; }
        public string SystemClassification { get; set; } = "";
        public string SystemName { get; set; } = "";
        public string SystemTypeName { get; set; } = "";
        public bool IsIFCElement { get; set; }
        public string IFC_GUID { get; set; }
        [XmlIgnore]
        public InsertElementData IFCElementData;
        public List<ParameterInfo> ExportParameters { get; set; } = new List<ParameterInfo>();
        public List<ParameterInfo> ParametersForCopy { get; set; } = new List<ParameterInfo>();

        /// <summary>Takes the MEP system names from the model element.</summary>
        public void AssignMepSystemData()
        {
            SystemClassification = MepSystemUtils.GetSystemClassification(oElement);
            SystemName = MepSystemUtils.GetSystemName(oElement);
            SystemTypeName = MepSystemUtils.GetSystemTypeName(oElement);
        }
    }

    /// <summary>Sizes of a cutting element's section: Dim1 height (or diameter), Dim2 width, DimOD outer diameter.</summary>
    public class DimensionsInfo
    {
        public double Dim1 { get; set; }
        public double Dim2 { get; set; }
        public double DimOD { get; set; }

        /// <summary>The size the opening must clear: the outer diameter when there is one, else Dim1.</summary>
        public double ActualDim1 => DimOD > 0 ? DimOD : Dim1;

        public bool AreEqualBySizes(DimensionsInfo other) =>
            other != null && DoubleUtilities.IsDoublesEqual(Dim1, other.Dim1) && DoubleUtilities.IsDoublesEqual(Dim2, other.Dim2) && DoubleUtilities.IsDoublesEqual(DimOD, other.DimOD);

        /// <summary>The section of the cutting element in the model; zero sizes for anything but a duct, pipe,
        /// tray or conduit.</summary>
        public static DimensionsInfo GetDimmensions(CuttingElement cuttingElement)
        {
            var result = new DimensionsInfo();
            if (cuttingElement?.oElement is MEPCurve curve)
            {
                var round = curve.Diameter > 0 && curve.Width <= 0;
                result.Dim1 = round ? curve.Diameter : curve.Height;
                result.Dim2 = round ? curve.Diameter : curve.Width;
                result.DimOD = round ? curve.Diameter : 0;
            }
            return result;
        }
    }
}
