/*
 * Describes one layer of a wall's compound structure: the layer itself, the curve through its
 * middle, the wall thickness and the distances from the exterior and interior faces to the center.
 * It can also build eight placeholder layers for a curtain wall. Their material ids come from the
 * fixed negative list in DummyLayerMaterialIds, so IsDummyCurtainWallLayerMaterialId can pick them
 * out later. Their widths and center curves depend on two static callbacks, which must be assigned
 * before GetDummyCurtainWallCompoundStructureLayerInfo is called; otherwise every placeholder
 * layer has zero width and lies on the wall's location curve. GetExteriorCurve and
 * GetInteriorCurve shift a layer's center curve by half its width to get its two faces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalveDex.ElementUtils;
using RalveDex.Geometry;
using RalveDex.ElementExtentions;

namespace RalveDex.Revit.Extentions.Calculate.Profile
{
    /// <summary>
    /// One layer of a host object's compound structure, together with its center curve and its
    /// offsets within the wall thickness.
    /// </summary>
    public class CompoundStructureLayerInfo
    {
        /// <summary>
        /// BuiltIn Layer Width is  tooooo BORING !!!
        /// </summary>
        public static Func<HostObject, CompoundStructureLayerInfo, double> GetLayerWidthForCurtainWallCallback = null;
        /// <summary>
        /// BuiltIn Curtain Wall Layer Midd Line goesthrough Core Layer = Boring !!!
        /// </summary>
        public static Func<HostObjAttributes, bool> GetCurtainWallCenterLineGoesThroughCoreLayerCallback = null;

        /*static actually cannot serialize*/
        public static List<int> DummyLayerMaterialIds = new List<int>()
        {
            -99887755,
            -99887766,
            -99887777,
            -99887788,
            -99887799,
            -99887700,
            -99887711,
            -99887722
        };

        private CompoundStructureLayer _layer;
        private Curve _centerCurve;
        /// <summary>
        /// Set from the constructor's distanceFromExternal argument. The interior distance below is
        /// derived from it and is not recomputed when either setter is used later.
        /// </summary>
        private double _distanceFromExternalToCenter;
        private double _distanceFromInternalToCenter;
        private double _wallThickness;

        public string FrameLayerType = "";
        /// <summary>
        /// Excluded from XML serialization. The value -1 means no index has been assigned, and
        /// LayerIndexByLayer then falls back to the layer's own id.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int LayerIndex = -1;
        /// <summary>
        /// Returns LayerIndex once it has been set. While it is still -1 and a layer exists,
        /// returns the layer's LayerId; if reading that id throws, the exception is swallowed and
        /// -1 is returned.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int LayerIndexByLayer
        { get { if (LayerIndex == -1 && _layer != null) { try { return _layer.LayerId; } catch { } } return LayerIndex; } }

        private bool _IsInCoreBoundary;
        public bool IsInCoreBoundary
        {
            get { return _IsInCoreBoundary; }
            set { _IsInCoreBoundary = value; }
        }
        /// <summary>
        /// Backing field for IsExteriorFromCore, despite the different name.
        /// </summary>
        private bool _isPreCoreBoundary;
        public bool IsExteriorFromCore
        {
            get { return _isPreCoreBoundary; }
            set { _isPreCoreBoundary = value; }
        }
        public CompoundStructureLayer Layer
        {
            get { return _layer; }
            set { _layer = value; }
        }
        public Curve CenterCurve
        {
            get { return _centerCurve; }
            set { _centerCurve = value; }
        }
        public double WallThickness
        {
            get { return _wallThickness; }
            set { _wallThickness = value; }
        }
        public double DistanceFromExternalToCenter
        {
            get { return _distanceFromExternalToCenter; }
            set { _distanceFromExternalToCenter = value; }
        }
        public double DistanceFromInternalToCenter
        {
            get { return _distanceFromInternalToCenter; }
            set { _distanceFromInternalToCenter = value; }
        }
        /// <summary>
        /// Stores the arguments as given, except the interior distance, which is wallWidth minus
        /// distanceFromExternal.
        /// </summary>
        public CompoundStructureLayerInfo(CompoundStructureLayer layer, Curve centerCurve, double wallWidth, double distanceFromExternal, bool isInCoreBoundary, bool isPreCoreBoundary)
        {
            this._layer = layer;
            this._centerCurve = centerCurve;
            this._wallThickness = wallWidth;
            this._distanceFromExternalToCenter = distanceFromExternal;
            // For example, wallWidth 0.5 and distanceFromExternal 0.2 give an interior distance of
            // 0.3.
            this._distanceFromInternalToCenter = wallWidth - distanceFromExternal;
            this._IsInCoreBoundary = isInCoreBoundary;
            this._isPreCoreBoundary = isPreCoreBoundary;
        }
        /// <summary>
        /// Returns the layer material's name. It returns an empty string when there is no layer,
        /// the material id is invalid, the element found is not a Material, or any exception is
        /// raised.
        /// </summary>
        public string GetMaterialName(Document doc)
        {
            try
            {
                if (Layer != null)
                {
                    if (Layer.MaterialId != null && Layer.MaterialId != ElementId.InvalidElementId)
                    {
                        Material mat = CollectorUtils.GetElement(doc, Layer.MaterialId) as Material;
                        if (mat != null) return mat.Name;
                    }
                }
            }
            catch { }
            return "";
        }
        /// <summary>
        /// Builds eight placeholder layers for a curtain wall and returns them in a fixed order,
        /// with LayerIndex 0 through 7. Only the sixth layer (layerExt3, Structure) is flagged as
        /// inside the core boundary; the other seven are flagged as exterior from core.
        /// </summary>
        public static List<CompoundStructureLayerInfo> GetDummyCurtainWallCompoundStructureLayerInfo(WallType wt, Wall w)
        {
            List<CompoundStructureLayerInfo> retval = new List<CompoundStructureLayerInfo>();

            Curve cl = null;

            Curve wcl1 = null;
            Curve wcl2 = null;
            Curve wcl3 = null;
            Curve wcl4 = null;
            Curve wcl5 = null;
            Curve wcl6 = null;
            Curve wcl7 = null;
            Curve wcl8 = null;
            XYZ wallorentation = null;
            // If w is null, every center curve stays null and the layers are returned without
            // geometry.
            if (w != null)
            {
                // The location curve is the reference line that all offsets below are measured
                // from. The host normal gives the positive offset direction.
                cl = LocationUtils.GetLocationCurveCurve(w);
                wallorentation = HostObjectUtilities.GetHostObjectNormal(w);
                wcl1 = cl;
                wcl2 = cl;
                wcl6 = cl;
                wcl7 = cl;
                wcl8 = cl;
                wcl3 = cl;
                wcl4 = cl;
                wcl5 = cl;
            }
            // The type width is read but then overwritten with zero, so each initial placeholder
            // layer has zero width.
            double wallpad = wt.Width; wallpad = 0;
            CompoundStructureLayerInfo layerInt = new CompoundStructureLayerInfo(new CompoundStructureLayer(wallpad, MaterialFunctionAssignment.Finish2, new ElementId(DummyLayerMaterialIds[4])), wcl1, 0, 0, false, true);
            CompoundStructureLayerInfo layerInt1 = new CompoundStructureLayerInfo(new CompoundStructureLayer(wallpad, MaterialFunctionAssignment.Finish1, new ElementId(DummyLayerMaterialIds[3])), wcl2, 0, 0, false, true);
            CompoundStructureLayerInfo layerInt2 = new CompoundStructureLayerInfo(new CompoundStructureLayer(wallpad, MaterialFunctionAssignment.Membrane, new ElementId(DummyLayerMaterialIds[6])), wcl3, 0, 0, false, true);
            CompoundStructureLayerInfo layerExt1 = new CompoundStructureLayerInfo(new CompoundStructureLayer(wallpad, MaterialFunctionAssignment.Substrate, new ElementId(DummyLayerMaterialIds[0])), wcl4, 0, 0, false, true);
            CompoundStructureLayerInfo layerExt2 = new CompoundStructureLayerInfo(new CompoundStructureLayer(wallpad, MaterialFunctionAssignment.Insulation, new ElementId(DummyLayerMaterialIds[5])), wcl5, 0, 0, false, true);
            CompoundStructureLayerInfo layerExt3 = new CompoundStructureLayerInfo(new CompoundStructureLayer(wallpad, MaterialFunctionAssignment.Structure, new ElementId(DummyLayerMaterialIds[1])), wcl6, 0, 0, true, false);
            CompoundStructureLayerInfo layerExt4 = new CompoundStructureLayerInfo(new CompoundStructureLayer(wallpad, MaterialFunctionAssignment.Finish1, new ElementId(DummyLayerMaterialIds[7])), wcl7, 0, 0, false, true);
            CompoundStructureLayerInfo layerExt5 = new CompoundStructureLayerInfo(new CompoundStructureLayer(wallpad, MaterialFunctionAssignment.Finish2, new ElementId(DummyLayerMaterialIds[2])), wcl8, 0, 0, false, true);
            // Real widths and offsets are computed only when both the wall and the width callback
            // are available. Otherwise the zero-width layers built above are returned.
            if (w!=null && GetLayerWidthForCurtainWallCallback!=null)
            {
                // The callback is called once per layer. mem1 comes from layerInt1, mem2 from
                // layerInt, str from layerInt2, core from layerExt1, and finish1 to finish4 from
                // layerExt2 to layerExt5.
                double  mem1 = GetLayerWidthForCurtainWallCallback(w, layerInt1);
                double mem2 = GetLayerWidthForCurtainWallCallback(w, layerInt);
                double str = GetLayerWidthForCurtainWallCallback(w, layerInt2);
                double core = GetLayerWidthForCurtainWallCallback(w, layerExt1);
                double finish1 = GetLayerWidthForCurtainWallCallback(w, layerExt2);
                double finish2 = GetLayerWidthForCurtainWallCallback(w, layerExt3);
                double finish3 = GetLayerWidthForCurtainWallCallback(w, layerExt4);
                double finish4 = GetLayerWidthForCurtainWallCallback(w, layerExt5);
                // In the default layout, layerExt1 (width core) is centered on the location line.
                // Layers 0 to 2 stack outward along the normal and layers 4 to 7 stack along the
                // negated normal. For example, with core 0.2, str 0.1 and mem1 0.05, wcl2 is
                // offset by 0.1 + 0.1 + 0.025 = 0.225.
                wcl1 = cl.CreateTransformed(Transform.CreateTranslation(wallorentation * (core / 2 + str + mem1  + mem2 / 2)));
                wcl2 = cl.CreateTransformed(Transform.CreateTranslation(wallorentation * (core / 2 + str + mem1 / 2)));
                wcl3 = cl.CreateTransformed(Transform.CreateTranslation(wallorentation * (core / 2 + str  / 2)));
                wcl4 = cl;
                wcl5 = cl.CreateTransformed(Transform.CreateTranslation(wallorentation.Negate() * (core / 2 + finish1 / 2)));
                wcl6 = cl.CreateTransformed(Transform.CreateTranslation(wallorentation.Negate() * (core / 2 + finish1 + finish2/2)));
                wcl7 = cl.CreateTransformed(Transform.CreateTranslation(wallorentation.Negate() * (core / 2 + finish1 + finish2 + finish3 / 2)));
                wcl8 = cl.CreateTransformed(Transform.CreateTranslation(wallorentation.Negate() * (core / 2 + finish1 + finish2 + finish3 + finish4 / 2)));
                
                // The type-level callback can switch to a second layout. In that layout, layerExt3
                // (width finish2) is centered on the location line. Layers 0 to 5 sit along the
                // normal and layers 6 and 7 sit along the negated normal.
                if (GetCurtainWallCenterLineGoesThroughCoreLayerCallback != null)
                {
                    if (GetCurtainWallCenterLineGoesThroughCoreLayerCallback(wt))
                    {
                        wcl1 = cl.CreateTransformed(Transform.CreateTranslation(wallorentation * (finish2 / 2 + finish1 + core + str + mem1 + mem2 / 2)));
                        wcl2 = cl.CreateTransformed(Transform.CreateTranslation(wallorentation * (finish2 / 2 + finish1 + core + str + mem1 / 2)));
                        wcl3 = cl.CreateTransformed(Transform.CreateTranslation(wallorentation * (finish2 / 2 + finish1 + core + str / 2)));
                        // For example, with finish2 0.1, finish1 0.2 and core 0.3, the core
                        // layer's center moves 0.05 + 0.2 + 0.15 = 0.4 along the normal.
                        wcl4 = cl.CreateTransformed(Transform.CreateTranslation(wallorentation * (finish2 / 2 + finish1 + core / 2)));
                        wcl5 = cl.CreateTransformed(Transform.CreateTranslation(wallorentation * (finish2 / 2 + finish1  / 2)));
                        wcl6 = cl;
                        wcl7 = cl.CreateTransformed(Transform.CreateTranslation(wallorentation.Negate() * (finish2 / 2 + finish3 / 2)));
                        wcl8 = cl.CreateTransformed(Transform.CreateTranslation(wallorentation.Negate() * (finish2 / 2 + finish3 + finish4 / 2)));
                    }
                }
                // The layers are rebuilt with the computed widths and shifted curves, keeping the
                // same functions, material ids and core flags. layerInt2 keeps wallpad, which is
                // zero, as its width; str only affects the offsets of the other layers.
                layerInt = new CompoundStructureLayerInfo(new CompoundStructureLayer(mem2, MaterialFunctionAssignment.Finish2, new ElementId(DummyLayerMaterialIds[4])), wcl1, 0, 0, false, true);
                layerInt1 = new CompoundStructureLayerInfo(new CompoundStructureLayer(mem1, MaterialFunctionAssignment.Finish1, new ElementId(DummyLayerMaterialIds[3])), wcl2, 0, 0, false, true);
                layerInt2 = new CompoundStructureLayerInfo(new CompoundStructureLayer(wallpad, MaterialFunctionAssignment.Membrane, new ElementId(DummyLayerMaterialIds[6])), wcl3, 0, 0, false, true);
                layerExt1 = new CompoundStructureLayerInfo(new CompoundStructureLayer(core, MaterialFunctionAssignment.Substrate, new ElementId(DummyLayerMaterialIds[0])), wcl4, 0, 0, false, true);
                layerExt2 = new CompoundStructureLayerInfo(new CompoundStructureLayer(finish1, MaterialFunctionAssignment.Insulation, new ElementId(DummyLayerMaterialIds[5])), wcl5, 0, 0, false, true);
                layerExt3 = new CompoundStructureLayerInfo(new CompoundStructureLayer(finish2, MaterialFunctionAssignment.Structure, new ElementId(DummyLayerMaterialIds[1])), wcl6, 0, 0, true, false);
                layerExt4 = new CompoundStructureLayerInfo(new CompoundStructureLayer(finish3, MaterialFunctionAssignment.Finish1, new ElementId(DummyLayerMaterialIds[7])), wcl7, 0, 0, false, true);
                layerExt5 = new CompoundStructureLayerInfo(new CompoundStructureLayer(finish4, MaterialFunctionAssignment.Finish2, new ElementId(DummyLayerMaterialIds[2])), wcl8, 0, 0, false, true);
              

            }
            // The indices are assigned explicitly, so LayerIndexByLayer returns these values
            // instead of querying the placeholder layers for their LayerId.
            layerInt.LayerIndex = 0;
            layerInt1.LayerIndex = 1;
            layerInt2.LayerIndex = 2;
            layerExt1.LayerIndex = 3;
            layerExt2.LayerIndex = 4;
            layerExt3.LayerIndex = 5;
            layerExt4.LayerIndex = 6;
            layerExt5.LayerIndex = 7;

            retval.Add(layerInt);
            retval.Add(layerInt1);
            retval.Add(layerInt2);
            retval.Add(layerExt1);
            retval.Add(layerExt2);
            retval.Add(layerExt3);
            retval.Add(layerExt4);
            retval.Add(layerExt5);
            return retval;


        }

        /// <summary>
        /// Compares the id's integer value against the placeholder list. A null id gives false.
        /// </summary>
        public static bool IsDummyCurtainWallLayerMaterialId(ElementId id)
        {
            if (id != null)
            {

                return DummyLayerMaterialIds.Contains(id.IntegerValue);
                
               

            }
            return false;
        }

        /// <summary>
        /// Casts the center curve to Line and moves it by half the layer width along the given
        /// direction. For example, a width of 0.3 moves it 0.15. Returns null if the center curve,
        /// direction or layer is missing.
        /// </summary>
        public Curve GetExteriorCurve( XYZ  wallOrientation)
        {
            if (_centerCurve !=null && wallOrientation!=null && Layer!=null)
            {
                return LineUtils.MoveLine(_centerCurve as Line,wallOrientation*Layer.Width/2);
            }
            return null;
        }
        /// <summary>
        /// Mirrors GetExteriorCurve, moving the line by half the width along the negated direction.
        /// </summary>
        public Curve GetInteriorCurve(XYZ wallOrientation)
        {
            if (_centerCurve != null && wallOrientation != null && Layer != null)
            {
                return LineUtils.MoveLine(_centerCurve as Line, wallOrientation.Negate() * Layer.Width/2);
            }
            return null;
        }
    }
}
