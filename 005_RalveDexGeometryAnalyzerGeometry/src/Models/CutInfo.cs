using Autodesk.Revit.DB;
using RalveDex.GeometryAnalyzer.Enums;
using System.Collections.Generic;
using System.Linq;

namespace RalveDex.GeometryAnalyzer.Models
{
    /// <summary>
    /// A group of joined faces that are no bounding faces of the beam: one cut, found before it is recognised.
    /// </summary>
    public class CutInfo
    {
        public CutType Type { get; set; }
        public CutPosition Position { get; set; }
        public FaceInfo MainFace { get; set; }
        public List<FaceInfo> CutFaces { get; set; } = new List<FaceInfo>();
        public Element CuttingElement { get; set; }

        /// <summary>
        /// RoundOpening when the curved cut faces are all cylindrical, RectangularOpening when every cut
        /// face is planar, else None.
        /// </summary>
        public static CutType DefinePosibleOpeningCutTypeByFaces(CutInfo cut)
        {
            if (cut?.CutFaces == null || cut.CutFaces.Count == 0) return CutType.None;
            var curved = cut.CutFaces.Where(f => !(f.F is PlanarFace)).ToList();
            if (curved.Count == 0) return CutType.RectangularOpening;
            return curved.All(f => f.F is CylindricalFace) ? CutType.RoundOpening : CutType.None;
        }
    }
}
