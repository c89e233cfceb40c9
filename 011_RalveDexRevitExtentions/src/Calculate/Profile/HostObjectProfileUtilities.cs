/*
 * Builds one record per compound-structure layer of a wall, floor, ceiling or roof, and picks out
 * the core and structural layers from those records. For each layer, the GetAllLayers overloads
 * place a reference curve through the middle of the layer and record its running offset from the
 * first side and its core-boundary flags. GetCoreLayers keeps the records inside the core
 * boundary, and GetCoreLayer, GetCoreLayerCurve and ValidateCoreLayers all rest on the same rule:
 * the core must hold exactly one layer whose function is Structure. BindLayersWithParts takes
 * these records and assigns each Revit Part to the layers it falls in, by geometry. Every public
 * method catches its own exceptions and returns null, false or whatever list it had built when the
 * exception was thrown.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using RalveDex.Geometry;

using RalveDex.ElementUtils;

namespace RalveDex.Revit.Extentions.Calculate.Profile
{
    public static class HostObjectProfileUtilities
    {
        /// <summary>
        /// get the single structure layer in the core boundary of a host object
        /// </summary>
        /// <param name="host"></param>
        /// <returns></returns>
        public static CompoundStructureLayerInfo GetCoreLayer(HostObject host)
        {
            try
            {
                List<CompoundStructureLayerInfo> allCoreLayers = GetCoreLayers(host);
                if (allCoreLayers != null && allCoreLayers.Count > 0)
                {
                    List<CompoundStructureLayerInfo> structureLayers = allCoreLayers.FindAll(x => x.Layer.Function == MaterialFunctionAssignment.Structure);
                    if (structureLayers != null && structureLayers.Count == 1)
                        return structureLayers[0];
                }

            }
            catch
            {
                return null;
            }
            return null;
        }



        /// <summary>
        /// get the layers  in core boundary of host
        /// </summary>
        /// <param name="host"></param>
        /// <returns></returns>
        public static List<CompoundStructureLayerInfo> GetCoreLayers(HostObject host)
        {
            List<CompoundStructureLayerInfo> layers = new List<CompoundStructureLayerInfo>();
            try
            {
                if (host is Wall)
                    return GetCoreLayers(host as Wall);
                else if (host is CeilingAndFloor)
                    return GetCoreLayers(host as CeilingAndFloor);
            }
            catch { }
            return layers;


        }
        /// <summary>
        /// get the layers  in core boundary of wall
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        public static List<CompoundStructureLayerInfo> GetCoreLayers(Wall wall)
        {
            List<CompoundStructureLayerInfo> layers = new List<CompoundStructureLayerInfo>();
            try
            {
                List<CompoundStructureLayerInfo> all = GetAllLayers(wall);
                if (all != null && all.Count > 0)
                {
                    foreach (var item in all)
                    {
                        if (item.IsInCoreBoundary == true)
                        {
                            layers.Add(item);
                        }
                    }
                }
            }
            catch
            {

            }
            return layers;
        }

        /// <summary>
        /// get the layers  in core boundary of floor
        /// </summary>
        /// <param name="floor"></param>
        /// <returns></returns>
        public static List<CompoundStructureLayerInfo> GetCoreLayers(CeilingAndFloor floor)
        {
            List<CompoundStructureLayerInfo> layers = new List<CompoundStructureLayerInfo>();
            try
            {
                List<CompoundStructureLayerInfo> all = GetAllLayers(floor);
                if (all != null && all.Count > 0)
                {
                    foreach (var item in all)
                    {
                        if (item.IsInCoreBoundary == true)
                        {
                            layers.Add(item);
                        }
                    }
                }
            }
            catch
            {

            }
            return layers;
        }
        /// <summary>
        /// Get the all layers .
        /// </summary>
        /// <param name="host"></param>
        /// <returns></returns>
        public static List<CompoundStructureLayerInfo> GetAllLayersOfElement(Element host)
        {
            List<CompoundStructureLayerInfo> layers = new List<CompoundStructureLayerInfo>();
            try
            {
                if (host is HostObject)
                    return GetAllLayers(host as HostObject);
            }
            catch
            {

            }
            return layers;
        }
        /// <summary>
        /// Get the all layers .
        /// </summary>
        /// <param name="host"></param>
        /// <returns></returns>
        public static List<CompoundStructureLayerInfo> GetAllLayers(HostObject host)
        {
            List<CompoundStructureLayerInfo> layers = new List<CompoundStructureLayerInfo>();
            try
            {
                if (host is Wall)
                    return GetAllLayers(host as Wall);
                else if (host is CeilingAndFloor)
                    return GetAllLayers(host as CeilingAndFloor);
                else if (host is RoofBase)
                    return GetAllLayers(host as RoofBase);
            }
            catch { }
            return layers;


        }
        /// <summary>
        /// Get the all layers .
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        public static List<CompoundStructureLayerInfo> GetAllLayers(Wall wall)
        {
            List<CompoundStructureLayerInfo> profilLayers = new List<CompoundStructureLayerInfo>();
            try
            {
                // Curtain walls have no layered structure to walk, so their records come from
                // CompoundStructureLayerInfo instead of from the loop below.
                if (wall.IsCurtainWall())
                    return CompoundStructureLayerInfo.GetDummyCurtainWallCompoundStructureLayerInfo(wall.WallType, wall); ;
                CompoundStructure host_compoundStructure = wall.WallType.GetCompoundStructure();

                if (host_compoundStructure != null)
                {
                    // findFirstCoreBoundary switches on at the first core layer and stays on.
                    // After that, the first non-core layer sets isCoreLayer to false and nothing
                    // sets it back. So isCoreLayer is true for layers before the core and for the
                    // core layers themselves, and false for every layer after the core.
                    bool findFirstCoreBoundary = false;
                    bool isCoreLayer = true;
                    IList<CompoundStructureLayer> csLayers = host_compoundStructure.GetLayers();

                    // layerWidthCumulative is the total width of the layers already passed, not
                    // counting vertically compounded layers. previousLayerWidth is the width of
                    // the last layer that did advance the total.
                    double layerWidthCumulative = 0;
                    double previousLayerWidth = 0;
                    List<int> verticalLayerWidthCumulative = new List<int>();
                    if (csLayers != null)
                    {
                        int layer_Index = 0;

                        XYZ bottomToTop = wall.GetHostObjectBottomToTopVector();
                        Curve centerCurveOriginal = wall.GetLocationCurveCurve();

                        // The dictionary only holds layers that sit beside the layer before them;
                        // a missing key means the layer does not, which is why the lookup below
                        // checks ContainsKey first.
                        Dictionary<int, bool> isVerticalyDividedToPrevious = LayerIdIsVerticalyCompoundToPrevious(host_compoundStructure, csLayers);


                        foreach (CompoundStructureLayer layer in csLayers)
                        {

                            bool isInCoreBoundary = false;
                            if (host_compoundStructure.IsCoreLayer(layer.LayerId))
                            {
                                isInCoreBoundary = true;
                                findFirstCoreBoundary = true;
                            }
                            else if (findFirstCoreBoundary)
                            {
                                isCoreLayer = false;
                            }
                            else
                            {
                                isCoreLayer = true;
                            }

                          List<int>  regionsAssociatedToLayer = host_compoundStructure.GetRegionsAssociatedToLayer(layer.LayerId).ToList();

                            bool isVerticial = isVerticalyDividedToPrevious.ContainsKey(layer.LayerId)?isVerticalyDividedToPrevious[layer.LayerId]: false;

                            // for vertical layers 
                            // Compensate with the thickness of the layer that shares its position with the previous one.

                            double layerWidth = layer.Width;
                          


                            // The offset is measured from the wall centreline along
                            // wall.Orientation. Example: wall width 0.6 with layers 0.1, 0.4 and
                            // 0.1 gives offsets 0.25, 0.0 and -0.25, so the first layer lies on
                            // the positive Orientation side.
                            double cumulative = -0.5 * layerWidth - layerWidthCumulative + wall.Width/2.0 ;

                            // Example: after layers 0.1 and 0.2, the running total is 0.3 and the
                            // previous width is 0.2. A vertically compounded layer B of width 0.2
                            // then gets the same offset as the 0.2 layer, because 0.3 - 0.2 = 0.1
                            // is used as its starting total.
                            if (isVerticial)
                            {
                                // A layer that shares its position with the previous one sits
                                // beside it, not after it, so the previous layer's width is taken
                                // back out of the running total.
                                cumulative = -0.5 * layerWidth - (layerWidthCumulative - previousLayerWidth) + wall.Width / 2.0;
                            }

                            XYZ offsetVector1 = wall.Orientation * cumulative;

                          




                            Curve centerCurve;
                            // A straight location line is moved rigidly by the offset vector. Any
                            // other curve is treated as an Arc; a curve of another kind makes the
                            // cast give null, the exception ends the loop, and the layers built so
                            // far are returned.
                            if (centerCurveOriginal is Line)
                            {
                                centerCurve = LineUtils.NewLineBound(CurveUtils.GetEndPoint(centerCurveOriginal, 0) + offsetVector1, CurveUtils.GetEndPoint(centerCurveOriginal, 1) + offsetVector1);
                            }
                            else
                            {
                                // The side that CreateOffset moves toward depends on the arc's
                                // direction, not on wall.Orientation. The code compares tangent ×
                                // bottomToTop at the arc midpoint with the host normal and flips
                                // the sign of the offset when they point to different sides.
                                XYZ tangent = ((centerCurveOriginal as Arc)).GetArcTangetVectorAtPoint(centerCurveOriginal.GetMiddlePointOfCurve());
                                XYZ xyz = tangent.CrossProduct(bottomToTop);
                                if (!xyz.IsVectorPointingToSide(wall.GetHostObjectNormal(), 0))
                                {
                                    cumulative = -cumulative;
                                }
                                centerCurve = centerCurveOriginal.CreateOffset(cumulative, bottomToTop);
                            }

                            // The record receives the running total from before this layer is
                            // added, that is, the distance from the first face to the start of
                            // this layer. LayerIndex counts every layer, vertical ones included.
                            profilLayers.Add(new CompoundStructureLayerInfo(layer, centerCurve, wall.Width, layerWidthCumulative, isInCoreBoundary, isCoreLayer));
                            profilLayers.Last().LayerIndex = layer_Index++;

                            // A vertically compounded layer shares its band with the previous
                            // layer, so it leaves the running total and previousLayerWidth
                            // unchanged, and the next layer starts after the shared band.
                            if (isVerticial == false)
                            {
                                layerWidthCumulative = layerWidthCumulative + layerWidth;
                                previousLayerWidth = layerWidth;
                            }

                        }
                    }
                }

            }
            catch
            {

            }
            return profilLayers;


        }

        /// <summary>
        /// Marks the layers that are split vertically against the previous layer. First it collects
        /// the region lists next to every vertical grid segment that touches more than one region.
        /// Then it walks the layers in order: a layer counts as vertical when any of its regions
        /// appears in one of those lists. It is recorded as true only when the layer just before it
        /// was also vertical, so the first layer of a vertical group never gets an entry.
        /// </summary>
        private  static Dictionary<int, bool> LayerIdIsVerticalyCompoundToPrevious(CompoundStructure cs, IList<CompoundStructureLayer> csLayers)
        {
            Dictionary<int, bool> layerIdIsVerticalyCompoundToPrevious = new Dictionary<int, bool>();
            try
            {
               List <List<int>> verticalAdjacentRegionsRepeats = new List<List<int>>();
                List<int> segmentIds = cs.GetSegmentIds().ToList();
               
                    // Only vertical segments separate regions that sit side by side across the
                    // thickness; horizontal segments are dropped here.
                    segmentIds.RemoveAll(x => cs.GetSegmentOrientation(x) != RectangularGridSegmentOrientation.Vertical);
                        foreach (var eachSegment in segmentIds)
                        {
                                List<int> adjcentRegions = cs.GetAdjacentRegions(eachSegment).ToList();
                                if (adjcentRegions.Count > 1)
                                       {
                                        verticalAdjacentRegionsRepeats.Add(adjcentRegions);
                                      }
                               }
                verticalAdjacentRegionsRepeats = verticalAdjacentRegionsRepeats.Distinct().ToList();
                // vericalRegions keeps a true/false entry for every layer visited, so the previous
                // layer's flag can be looked up on the next pass.
                Dictionary<int, bool> vericalRegions = new Dictionary<int, bool>();
                    CompoundStructureLayer prevousCsLayer= null;
                foreach (var item in csLayers)
                        {
                    List<int> curLayerRegions = cs.GetRegionsAssociatedToLayer(item.LayerId).ToList();
                    foreach (var verticalRegionId in curLayerRegions)
                                            {
                                                bool findRepeatsFlag = verticalAdjacentRegionsRepeats.Any(x => x.Contains(verticalRegionId));
                                                if (findRepeatsFlag)
                                                {
                                                    vericalRegions.Add(item.LayerId, true);
                                                    if (prevousCsLayer != null && vericalRegions[prevousCsLayer.LayerId] == true)
                                                    {
                                                        layerIdIsVerticalyCompoundToPrevious.Add(item.LayerId, true);
                                                    }
                                                // One matching region is enough to mark the layer,
                                                // so the rest of its regions are not checked.
                                                break;
                                                }
                                            }
                                    if (!vericalRegions.ContainsKey(item.LayerId))
                                   {
                                    vericalRegions.Add(item.LayerId, false);
                                    }
                    prevousCsLayer = item;
                    }
          
              
            }
            catch
            {

            }

            return layerIdIsVerticalyCompoundToPrevious;

        }

        /// <summary>
        /// Builds one record per layer, each with a horizontal reference line. The line is 20 units
        /// long and runs along the framing direction of the host, and each copy sits at the middle
        /// of its layer along the host normal.
        /// </summary>
        public static List<CompoundStructureLayerInfo> GetAllLayers(CeilingAndFloor floor)
        {
            List<CompoundStructureLayerInfo> profilLayers = new List<CompoundStructureLayerInfo>();
            try
            {

                HostObjAttributes type_h = floor.GetHostObjectType();
                CompoundStructure host_compoundStructure = type_h.GetCompoundStructure();

                if (host_compoundStructure != null)
                {
                    bool findFirstCoreBoundary = false;
                    bool isCoreLayer = true;
                    IList<CompoundStructureLayer> csLayers = host_compoundStructure.GetLayers();

                    double cumulative = 0;
                    if (csLayers != null)
                    {

                        XYZ origin = floor.GetHostObjectOrigin();
                        XYZ zAxis = floor.GetHostObjectNormal();



                        double totalThickness = type_h.GetThicknessFromLayers();
                        XYZ xAxis = floor.GetHostObjectStartToEndDirectionFraming();

                        // Moving the origin half the total thickness against the normal cancels
                        // the +totalThickness/2 term below. The net result is that each layer
                        // centre lies -(cumulative + width/2) along the normal from the host
                        // origin.
                        origin = origin + zAxis.Negate() * (totalThickness / 2.0);

                        Curve geometry = LineUtils.NewLineBound(origin + xAxis * -10.0, origin + xAxis * 10.0);




                        int layer_Index = 0;

                        foreach (CompoundStructureLayer layer in csLayers)
                        {


                            bool isInCoreBoundary = false;
                            if (host_compoundStructure.IsCoreLayer(layer.LayerId))
                            {
                                isInCoreBoundary = true;
                                findFirstCoreBoundary = true;

                            }
                            else if (findFirstCoreBoundary)
                            {
                                isCoreLayer = false;
                            }
                            else
                            {
                                isCoreLayer = true;
                            }




                            double layerWidth = layer.Width;
                            // Example: total thickness 0.5 with layers 0.1 and 0.4 gives
                            // cumulative2 = 0.2 and then -0.05. After the origin shift these
                            // become net offsets of -0.05 and -0.3 from the host origin.
                            double cumulative2 = -0.5 * layerWidth - cumulative + totalThickness / 2.0;


                            XYZ d1 = zAxis * cumulative2;

                            Curve curve1 = LineUtils.NewLineBound(CurveUtils.GetEndPoint(geometry, 0) + d1, CurveUtils.GetEndPoint(geometry, 1) + d1);



                            // The stored thickness is the whole type thickness, and the cumulative
                            // value is the sum of the layers before this one. Floors have no
                            // vertical-compound handling, so every layer advances the total.
                            profilLayers.Add(new CompoundStructureLayerInfo(layer, curve1, totalThickness, cumulative, isInCoreBoundary, isCoreLayer));
                            profilLayers.Last().LayerIndex = layer_Index++;

                            cumulative = cumulative + layerWidth;

                        }
                    }
                }
            }
            catch
            {
            }
            return profilLayers;
        }

        /// <summary>
        /// Uses the same construction as the ceiling/floor overload, with the roof's origin, normal
        /// and framing direction. Here the records' LayerIndex is left unassigned.
        /// </summary>
        public static List<CompoundStructureLayerInfo> GetAllLayers(RoofBase roofBase)
        {
            List<CompoundStructureLayerInfo> profilLayers = new List<CompoundStructureLayerInfo>();
            try
            {

                HostObjAttributes type_h = roofBase.GetHostObjectType();
                CompoundStructure host_compoundStructure = type_h.GetCompoundStructure();

                if (host_compoundStructure != null)
                {
                    bool findFirstCoreBoundary = false;
                    bool isCoreLayer = true;
                    IList<CompoundStructureLayer> csLayers = host_compoundStructure.GetLayers();

                    double cumulative = 0;
                    if (csLayers != null)
                    {

                        XYZ origin = roofBase.GetHostObjectOrigin();
                        XYZ zAxis = roofBase.GetHostObjectNormal();



                        double totalThickness = type_h.GetThicknessFromLayers();
                        XYZ xAxis = roofBase.GetHostObjectStartToEndDirectionFraming();

                        origin = origin + zAxis.Negate() * (totalThickness / 2.0);

                        Curve geometry = LineUtils.NewLineBound(origin + xAxis * -10.0, origin + xAxis * 10.0);




                        foreach (CompoundStructureLayer layer in csLayers)
                        {


                            bool isInCoreBoundary = false;
                            if (host_compoundStructure.IsCoreLayer(layer.LayerId))
                            {
                                isInCoreBoundary = true;
                                findFirstCoreBoundary = true;

                            }
                            else if (findFirstCoreBoundary)
                            {
                                isCoreLayer = false;
                            }
                            else
                            {
                                isCoreLayer = true;
                            }




                            double layerWidth = layer.Width;
                            double cumulative2 = -0.5 * layerWidth - cumulative + totalThickness / 2.0;


                            XYZ d1 = zAxis * cumulative2;

                            Curve curve1 = LineUtils.NewLineBound(CurveUtils.GetEndPoint(geometry, 0) + d1, CurveUtils.GetEndPoint(geometry, 1) + d1);



                            profilLayers.Add(new CompoundStructureLayerInfo(layer, curve1, totalThickness, cumulative, isInCoreBoundary, isCoreLayer));

                            cumulative = cumulative + layerWidth;

                        }
                    }
                }
            }
            catch
            {

            }
            return profilLayers;
        }

        /// <summary>
        /// Works from a type alone, with no placed element, so each record has a null curve and
        /// zero thickness. Only the running offset and the core flags are filled in, using the same
        /// flag rule as the wall overload.
        /// </summary>
        public static List<CompoundStructureLayerInfo> GetAllLayers(HostObjAttributes hostType)
        {
            List<CompoundStructureLayerInfo> profilLayers = new List<CompoundStructureLayerInfo>();
            try
            {
                // The curtain-wall records are asked for with a null wall, because no instance
                // exists here.
                if (hostType.IsCurtainWall())
                    return CompoundStructureLayerInfo.GetDummyCurtainWallCompoundStructureLayerInfo(hostType as WallType, null);

                CompoundStructure host_compoundStructure = hostType.GetCompoundStructure();

                if (host_compoundStructure != null)
                {
                    bool findFirstCoreBoundary = false;
                    bool isCoreLayer = true;
                    IList<CompoundStructureLayer> csLayers = host_compoundStructure.GetLayers();

                    if (csLayers != null)
                    {

                        int layer_Index = 0;

                        double cumulated = 0;

                        foreach (CompoundStructureLayer layer in csLayers)
                        {
                            bool isInCoreBoundary = false;
                            if (host_compoundStructure.IsCoreLayer(layer.LayerId))
                            {
                                isInCoreBoundary = true;
                                findFirstCoreBoundary = true;

                            }
                            else if (findFirstCoreBoundary)
                            {
                                isCoreLayer = false;
                            }
                            else
                            {
                                isCoreLayer = true;
                            }

                            profilLayers.Add(new CompoundStructureLayerInfo(layer, null, 0, cumulated, isInCoreBoundary, isCoreLayer));
                            profilLayers.Last().LayerIndex = layer_Index++;

                            cumulated = cumulated + layer.Width;

                        }
                    }
                }

            }
            catch
            {
            }
            return profilLayers;
        }

        /// <summary>
        /// Convenience overload that drops the width and the structure flag.
        /// </summary>
        public static Curve GetCoreLayerCurve(HostObject host)
        {
            double width = 0;
            return GetCoreLayerCurve(host, out width);
        }


        public static Curve GetCoreLayerCurve(HostObject host, out double width)
        {
            width = 0;
            bool isCoreStructure = false;

            return GetCoreLayerCurve(host, out width, out isCoreStructure);

        }


        /// <summary>
        /// Returns the centre curve of the single structural core layer, with its width, and sets
        /// isCoreStructure to true. When GetCoreLayer finds no such layer, it returns null with
        /// width 0 and the flag false.
        /// </summary>
        public static Curve GetCoreLayerCurve(HostObject host, out double width, out bool isCoreStructure)
        {
            isCoreStructure = false;

            width = 0;
            try
            {
                CompoundStructureLayerInfo layer = GetCoreLayer(host);
                if (layer != null)
                {
                    width = layer.Layer.Width;
                    isCoreStructure = true;
                    return layer.CenterCurve;
                }
            }
            catch
            {

            }

            return null;
        }

        /// <summary>
        /// Applies the same exactly-one-structure-layer rule as GetCoreLayer, but explains a
        /// failure in message. The message stays empty when the check passes, and also when an
        /// exception is caught.
        /// </summary>
        public static bool ValidateCoreLayers(Wall wall, out string message)
        {
            message = "";
            try
            {
                List<CompoundStructureLayerInfo> allCoreLayers = GetCoreLayers(wall);
                if (allCoreLayers != null && allCoreLayers.Count > 0)
                {
                    List<CompoundStructureLayerInfo> structureLayers = allCoreLayers.FindAll(x => x.Layer.Function == MaterialFunctionAssignment.Structure);
                    if (structureLayers != null && structureLayers.Count > 0)
                        if (structureLayers.Count == 1)
                            return true;
                        else
                            message = "Found more than 1  structure layer in core boundary of wall.";
                    else
                        message = "No structure layer found in core boundary of wall.";
                }
                else
                {
                    message = "Wall has no core layers.";
                }
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Pairs each layer record with the Parts that lie in it. The result has one tuple per
        /// layer, in the input order, and a Part can appear under more than one layer. The test is
        /// chosen for the whole list: if any layer's centre curve is an Arc, every layer uses the
        /// arc test; otherwise every layer uses the line-distance test.
        /// </summary>
        public static List<Tuple<CompoundStructureLayerInfo, List<Part>>> BindLayersWithParts(Document doc, List<CompoundStructureLayerInfo> allLayers,   List<Part> parts,XYZ frameHostBottomToTopDirection)
        {
            List<Tuple<CompoundStructureLayerInfo, List<Part>>> layersParts = new List<Tuple<CompoundStructureLayerInfo, List<Part>>>();
            try
            {
                bool isOnlyHaveOneStructlayerAndOtherMayBeArcOrOthers =false;
                if (allLayers != null)
                {
                    isOnlyHaveOneStructlayerAndOtherMayBeArcOrOthers = allLayers.Any(x => x != null && x.CenterCurve is Arc);
                }

                // Each part is reduced to the centroid of its first solid. Parts that have no
                // solids are left out of the line-distance test, but the arc test still uses them.
                List<Tuple<Part, XYZ>> partsPoints = new List<Tuple<Part, XYZ>>();
                foreach (var part in parts)
                {
                    List<Solid> solids = part.GetSolids(true);
                    if (solids != null && solids.Count > 0)
                        partsPoints.Add(new Tuple<Part, XYZ>(part, solids[0].ComputeCentroid()));
                }
                if (isOnlyHaveOneStructlayerAndOtherMayBeArcOrOthers)
                {
                    foreach (var item in allLayers)
                    {
                        Tuple<CompoundStructureLayerInfo, List<Part>> layerParts = new Tuple<CompoundStructureLayerInfo, List<Part>>(item, new List<Part>());
                        // Arc test: builds a cylindrical face on the layer's arc, and a part
                        // belongs to the layer as soon as one of its edges meets that face.
                        // Checking stops at the first edge that hits.
                        CylindricalFace cylindricalFace = (item.CenterCurve as Arc).GetCylindricalFaceOnArc();
                        if(cylindricalFace != null)
                        {
                            foreach (var part in parts)
                            {
                                List<Curve> edges = part.GetEdgesAsCurves();
                                foreach (Curve edge in edges)
                                {
                                    List<XYZ> intersections =   edge.GetIntersections(cylindricalFace);
                                    if (intersections != null && intersections.Any())
                                    {
                                        layerParts.Item2.Add(part);
                                        break;
                                    }
                                }
                            }
                        }
                        layersParts.Add(layerParts);
                        
                    }
                }
                else
                {

                    Plane plane;
                    foreach (var item in allLayers)
                    {
                        // Line test: the plane has the bottom-to-top direction as its normal and
                        // passes through the layer curve's start. Centroids are projected onto it,
                        // which removes the height difference before the distance is measured.
                        plane   = PlaneUtils.NewPlane(frameHostBottomToTopDirection, CurveUtils.GetEndPoint(item.CenterCurve, 0));
                        Tuple<CompoundStructureLayerInfo, List<Part>> layerParts = new Tuple<CompoundStructureLayerInfo, List<Part>>(item, new List<Part>());
                        foreach (var intersectionPoint in partsPoints)
                        {
                            XYZ intersectionPointProjected =    plane.PointProjectionOnPlane(intersectionPoint.Item2);
                            if (intersectionPointProjected != null)
                            {
                                // The centre line is made unbounded so that parts beyond the ends
                                // of the layer curve are still measured by their perpendicular
                                // distance.
                                Curve lineUnbouned = (item.CenterCurve as Line).MakeLineUnbound();
                                XYZ pointProjectedOnLine = lineUnbouned.GetPointProjected(intersectionPointProjected);
                                double distance = pointProjectedOnLine.DistanceTo(intersectionPointProjected);
                                // A part belongs to the layer when its centroid lies strictly
                                // within half the layer width of the centre line. Example: for a
                                // 0.2 layer, a centroid 0.09 away is kept and one exactly 0.1 away
                                // is not.
                                if (distance < item.Layer.Width / 2.0)
                                {
                                    layerParts.Item2.Add(intersectionPoint.Item1);
                                }
                            }
                        }
                        layersParts.Add(layerParts);
                    }
                }


            }
            catch
            {

            }
            return layersParts;
        }
    }





}
