/*
 * Exercises opening pairs against an in-memory Revit document, where a cutting element such as a
 * duct or window is paired with the host it crosses, such as a wall, floor or beam. OpeningScene
 * builds a shared wall, duct and rectangular opening family. Most placement tests start a
 * Transaction, call InsertUpdatePair, commit, and then inspect the FamilyInstance stored in the
 * pair's oElement. Other tests cover grouping and matching of pairs read from XML, the saved
 * family-name settings, shared parameter binding, and wall layer profiles. The two classes that
 * share the "Part011Constants" collection run one after another under xUnit, because some of their
 * calls change the opening names held in Constants.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using RalveDex.ElementExtentions;
using RalveDex.Revit.Extentions.Calculate.Profile;
using RalveDex.Revit.Extentions.Common.Openings;
using RalveDex.Revit.Extentions.CutOpening;
using RalveDex.Revit.Extentions.CutOpening.HelperClasses;
using RalveDex.Revit.Extentions.CutOpening.PersistenceData;
using RalveDex.Revit.Extentions.InsertElements.VirtualGrid;
using RalveDex.Revit.Extentions.MappingUtilities.Persistance;
using RalveDex.Revit.Extentions.Utilities;
using RalveDex.Utilities.AppDomainUtils;
using Xunit;

namespace Tests
{
    /// <summary>A wall 10 ft long, 0.5 ft thick and 3 ft high along X with its faces, a duct crossing it and the rectangular opening family.</summary>
    class OpeningScene
    {
        /// <summary>
        /// Each scene builds its own Document, so elements added by one test never appear in
        /// another.
        /// </summary>
        public readonly Document Doc = new Document();
        /// <summary>
        /// The wall runs along X from 0 to 10 ft, and the duct crosses it at x = 5.
        /// </summary>
        public readonly Wall Wall;
        public readonly Duct Duct;
        /// <summary>
        /// Symbol of the rectangular opening family, which carries the size, offset, depth and
        /// approval parameters added in the constructor.
        /// </summary>
        public readonly FamilySymbol Opening;
        /// <summary>
        /// The manager wraps a UIApplication over Doc, and every insert, change search and resize
        /// call in these tests receives it.
        /// </summary>
        public readonly CutDocumentManager Manager;

        public OpeningScene()
        {
            // The layers are 0.1 + 0.3 + 0.1 = 0.5 thick, which matches the wall type's width.
            // Core indices 1..1 mark the 0.3 structure layer as the only core layer. With the
            // symmetric split, its centre falls on the location line at Y 0, which is what
            // WallCoreLayerIsTheStructureLayerOnTheWallAxis asserts.
            var layers = new CompoundStructure(new[] { new CompoundStructureLayer(0.1, MaterialFunctionAssignment.Finish1, ElementId.InvalidElementId),
                new CompoundStructureLayer(0.3, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId),
                new CompoundStructureLayer(0.1, MaterialFunctionAssignment.Finish2, ElementId.InvalidElementId) }) { FirstCoreLayerIndex = 1, LastCoreLayerIndex = 1 };
            // The width of 0.5 agrees with the face box, which spans y from -0.25 to 0.25 around
            // the location line.
            var wallType = Doc.Add(new WallType { Name = "Basic 500", Width = 0.5, CompoundStructure = layers });
            Wall = Doc.Add(new Wall { TypeId = wallType.Id, Category = new Category(BuiltInCategory.OST_Walls, "Walls"), Location = new LocationCurve { Curve = Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)) } });
            // The box from (0, -0.25, 0) to (10, 0.25, 3) gives the wall its two side faces plus
            // its ends, top and bottom.
            var faces = Part005Beams.Box(new XYZ(0, -0.25, 0), new XYZ(10, 0.25, 3));
            // Each face gets a Reference that names the wall, so a face taken from this geometry
            // points back to the wall element.
            faces.ForEach(f => f.Reference = new Reference { ElementId = Wall.Id });
            Wall.Geometry = new GeometryElement(new[] { new Solid(faces) });
            // The duct runs along Y from y = -3 to 3 at x = 5, z = 1, so its axis meets the wall's
            // location line at (5, 0, 1). The insert test expects the opening at exactly that
            // point.
            Duct = Doc.Add(new Duct { Width = 0.4, Height = 0.3, Category = new Category(BuiltInCategory.OST_DuctCurves, "Ducts"), Location = new LocationCurve { Curve = Line.CreateBound(new XYZ(5, -3, 1), new XYZ(5, 3, 1)) } });
            // The family and symbol are named from Constants, so a placement that looks the
            // opening up by those names finds these objects.
            var family = Doc.Add(new Family { Name = Constants.Rectangular_Face_Opening_RFA });
            Opening = Doc.Add(new FamilySymbol { Name = Constants.Rectangular_Face_Opening_SymbolName, Family = family, Category = new Category(BuiltInCategory.OST_GenericModel, "Generic Models") });
            // Each length parameter starts at 0, so any non-zero value read after an insert was
            // written by the insert itself.
            foreach (var name in new[] { GlobalParametersOpenings.b_ParameterName, GlobalParametersOpenings.h_ParameterName, "Cut Offset", "Depth" })
                Opening.AddParameter(new Parameter(new InternalDefinition(name, BuiltInParameter.INVALID, ParameterType.Length), 0.0));
            // The approval parameter is a YesNo stored as an integer and starts at 0. The insert
            // test expects it to read 1 afterwards.
            Opening.AddParameter(new Parameter(new InternalDefinition(GlobalParametersOpenings.ParameterName_Approved, BuiltInParameter.INVALID, ParameterType.YesNo), 0));
            Manager = new CutDocumentManager(new UIApplication(Doc));
        }

        /// <summary>Places the duct's opening in the wall inside a committed transaction.</summary>
        public ElementPair Insert(ref ElementChangeTypeResult result)
        {
            // The cut offset is 0.1 here. The dimensions are then read from the cutting element
            // before the insert needs them.
            var pair = new ElementPair(Duct, Wall) { CutOffset = 0.1 };
            pair.Dimentions = DimensionsInfo.GetDimmensions(pair.CuttingElement);
            // An export parameter named "##" plus the approval parameter name carries the value
            // "True". After insertion, the opening's approval parameter is expected to be 1.
            pair.CuttingElement.ExportParameters.Add(new ParameterInfo("##" + GlobalParametersOpenings.ParameterName_Approved, StorageType.Integer) { Value = "True" });
            // InsertUpdatePair is called between Start and Commit, and the assertion requires it
            // to report success.
            var t = new Transaction(Doc, "insert");
            t.Start();
            Assert.True(pair.InsertUpdatePair(Manager, false, ref result, false));
            t.Commit();
            return pair;
        }
    }

    /// <summary>Shares the opening family names held in Constants with the other class of this collection.</summary>
    [Collection("Part011Constants")]
    public class Part011OpeningPairTests
    {
        /// <summary>
        /// Builds a pair with GUIDs and categories only and no model elements, for the grouping,
        /// matching and serialising tests. The cutting GUID is new on each call, so two pairs share
        /// a cutting element only when a test copies it across.
        /// </summary>
        static ElementPair Pair(string hostGuid, int categoryId, string categoryName, ElementCategory category)
        {
            var pair = new ElementPair { CuttingElement = new CuttingElement { GUID = Guid.NewGuid().ToString(), Category = new CategoryInfo { Id = categoryId, Name = categoryName }, ElementCategory = category },
                HostElement = new HostElement { GUID = hostGuid, Id = 1 } };
            return pair;
        }

        [Fact]
        public void InsertingAPairPlacesASizedOpeningInTheWallWithItsApprovalValue()
        {
            var scene = new OpeningScene();
            // The result starts as Updated, so the later check for Inserted shows that the insert
            // overwrote it.
            var result = ElementChangeTypeResult.Updated;
            var pair = scene.Insert(ref result);

            Assert.Equal(ElementChangeTypeResult.Inserted, result);
            // After insertion, oElement holds the placed opening as a FamilyInstance hosted by the
            // wall.
            var opening = (FamilyInstance)pair.oElement;
            Assert.Same(scene.Wall, opening.Host);
            // (5, 0, 1) is where the duct axis crosses the wall's location line.
            Assert.True(new XYZ(5, 0, 1).IsAlmostEqualTo(((LocationPoint)opening.Location).Point));
            // The b width must exceed 0.3 after insertion, and the duct itself is 0.4 wide.
            Assert.True(opening.LookupParameter(GlobalParametersOpenings.b_ParameterName).AsDouble() > 0.3);
            Assert.Equal(1, opening.LookupParameter(GlobalParametersOpenings.ParameterName_Approved).AsInteger());
            // A freshly inserted pair is left with no pending change.
            Assert.Equal(ElementChangeType.None, pair.PairStateType);
        }

        [Fact]
        public void RoundOpeningInAFloorCoversTheWholeRectangularDuct()
        {
            var scene = new OpeningScene();
            var doc = scene.Doc;
            // The floor slab covers 10 × 10 ft and spans z from 2.5 to 3.
            var floor = doc.Add(new Floor { Category = new Category(BuiltInCategory.OST_Floors, "Floors") });
            var faces = Part005Beams.Box(new XYZ(0, 0, 2.5), new XYZ(10, 10, 3));
            faces.ForEach(f => f.Reference = new Reference { ElementId = floor.Id });
            floor.Geometry = new GeometryElement(new[] { new Solid(faces) });
            // A vertical duct at (5, 5) passes through the slab from z 0 to 5.
            var duct = doc.Add(new Duct { Width = 0.4, Height = 0.3, Category = new Category(BuiltInCategory.OST_DuctCurves, "Ducts"), Location = new LocationCurve { Curve = Line.CreateBound(new XYZ(5, 5, 0), new XYZ(5, 5, 5)) } });
            var family = doc.Add(new Family { Name = Constants.Round_Face_Opening_RFA });
            // A round opening family is added next to the scene's rectangular one. Choosing
            // OpeningShape.Round on the pair is what selects it.
            var round = doc.Add(new FamilySymbol { Name = Constants.Round_Face_Opening_SymbolName, Family = family, Category = new Category(BuiltInCategory.OST_GenericModel, "Generic Models") });
            foreach (var name in new[] { GlobalParametersOpenings.D_ParameterName, "Cut Offset", "Depth" })
                round.AddParameter(new Parameter(new InternalDefinition(name, BuiltInParameter.INVALID, ParameterType.Length), 0.0));
            // No CutOffset is set here, so the diameter below comes from the duct size alone.
            var pair = new ElementPair(duct, floor) { CurrentElementForm = OpeningShape.Round };
            pair.Dimentions = DimensionsInfo.GetDimmensions(pair.CuttingElement);
            var result = ElementChangeTypeResult.Updated;
            var t = new Transaction(doc, "insert");
            t.Start();
            Assert.True(pair.InsertUpdatePair(scene.Manager, false, ref result, false));
            t.Commit();

            // A 0.4 × 0.3 duct has a diagonal of √(0.16 + 0.09) = √0.25 = 0.5, so the round
            // opening's diameter equals the duct's diagonal.
            Assert.Equal(0.5, pair.oElement.LookupParameter(GlobalParametersOpenings.D_ParameterName).AsDouble(), 6);
        }

        [Fact]
        public void OpeningInABeamSitsOnItsTopFaceAndTakesTheBeamsDepth()
        {
            var scene = new OpeningScene();
            var doc = scene.Doc;
            // The beam's box spans y from -0.25 to 0.25 and z from 2 to 3, around an axis at z
            // 2.5.
            var faces = Part005Beams.Box(new XYZ(0, -0.25, 2), new XYZ(10, 0.25, 3));
            var beam = Part005Beams.Beam(doc, new XYZ(0, 0, 2.5), new XYZ(10, 0, 2.5), faces);
            beam.Category = new Category(BuiltInCategory.OST_StructuralFraming, "Structural Framing");
            // As with the wall, the faces reference the beam so that they resolve back to it.
            faces.ForEach(f => f.Reference = new Reference { ElementId = beam.Id });
            // The duct runs vertically at x = 5, y = 0 and passes through the beam from below.
            var duct = doc.Add(new Duct { Width = 0.4, Height = 0.3, Category = new Category(BuiltInCategory.OST_DuctCurves, "Ducts"), Location = new LocationCurve { Curve = Line.CreateBound(new XYZ(5, 0, 0), new XYZ(5, 0, 5)) } });
            var pair = new ElementPair(duct, beam);
            pair.Dimentions = DimensionsInfo.GetDimmensions(pair.CuttingElement);
            var result = ElementChangeTypeResult.Updated;
            var t = new Transaction(doc, "insert");
            t.Start();
            Assert.True(pair.InsertUpdatePair(scene.Manager, false, ref result, false));
            t.Commit();

            // The expected point (5, 0, 3) lies on the beam's top face at z = 3, not on its axis
            // at z 2.5.
            Assert.True(new XYZ(5, 0, 3).IsAlmostEqualTo(((LocationPoint)pair.oElement.Location).Point));
            // The expected depth of 1.0 is the beam's full height, from z = 2 to 3.
            Assert.Equal(1.0, pair.oElement.LookupParameter("Depth").AsDouble(), 6);
        }

        [Fact]
        public void ADuctPassingBeyondTheWallsEndGetsNoOpening()
        {
            var scene = new OpeningScene();
            ((LocationCurve)scene.Duct.Location).Curve = Line.CreateBound(new XYZ(12, -3, 1), new XYZ(12, 3, 1));
            var pair = new ElementPair(scene.Duct, scene.Wall) { CutOffset = 0.1 };
            pair.Dimentions = DimensionsInfo.GetDimmensions(pair.CuttingElement);
            var result = ElementChangeTypeResult.Updated;
            var t = new Transaction(scene.Doc, "insert");
            t.Start();
            // The return value is not checked in this case. The only check is that no
            // FamilyInstance was created.
            pair.InsertUpdatePair(scene.Manager, false, ref result, false);
            t.Commit();
            // A collector over the FamilyInstance class finds every placed opening, and for this
            // document it must find none.
            Assert.Empty(new FilteredElementCollector(scene.Doc).OfClass(typeof(FamilyInstance)));
        }

        [Fact]
        public void AnExportedOpeningWhoseDuctMissesTheWallIsReportedNotInserted()
        {
            var scene = new OpeningScene();
            ((LocationCurve)scene.Duct.Location).Curve = Line.CreateBound(new XYZ(12, -3, 1), new XYZ(12, 3, 1));
            // The same geometry with OpeningStatus set to Exported instead of a cut offset is
            // expected to make the insert return false.
            var pair = new ElementPair(scene.Duct, scene.Wall) { OpeningStatus = OpeningType.Exported };
            pair.Dimentions = DimensionsInfo.GetDimmensions(pair.CuttingElement);
            var result = ElementChangeTypeResult.Updated;
            var t = new Transaction(scene.Doc, "insert");
            t.Start();
            Assert.False(pair.InsertUpdatePair(scene.Manager, false, ref result, false));
            t.Commit();
        }

        [Fact]
        public void FindChangesReportsAResizedOpeningAndUndoRestoresIt()
        {
            var scene = new OpeningScene();
            var result = ElementChangeTypeResult.Updated;
            var pair = scene.Insert(ref result);
            // The Parameter object is kept so that the same instance can be read again after the
            // restore.
            var width = pair.oElement.LookupParameter(GlobalParametersOpenings.b_ParameterName);
            var inserted = width.AsDouble();
            var t = new Transaction(scene.Doc);
            t.Start();
            // The width is raised by 1 inside the open transaction, the way an edit in the model
            // would change it.
            width.Set(inserted + 1);

            // FindChanges compares the model with the pair and records the difference as
            // ChangeDimension.
            pair.FindChanges(scene.Manager, false);
            Assert.Equal(ElementChangeType.ChangeDimension, pair.PairStateType);
            // Passing true as the second argument makes the call put back the recorded size, as
            // the next assertions show. The state returns to None afterwards.
            Assert.True(pair.InsertUpdatePair(scene.Manager, true, ref result, false));
            t.Commit();

            Assert.Equal(inserted, width.AsDouble(), 6);
            Assert.Equal(ElementChangeType.None, pair.PairStateType);
        }

        [Fact]
        public void UndoingACutOffsetChangeRestoresTheDiagonalOffsetOfARoundOpeningForARectangularDuct()
        {
            var scene = new OpeningScene();
            var family = scene.Doc.Add(new Family { Name = Constants.Round_Face_Opening_RFA });
            var round = scene.Doc.Add(new FamilySymbol { Name = Constants.Round_Face_Opening_SymbolName, Family = family, Category = new Category(BuiltInCategory.OST_GenericModel, "Generic Models") });
            foreach (var name in new[] { GlobalParametersOpenings.D_ParameterName, "Cut Offset", "Depth" })
                round.AddParameter(new Parameter(new InternalDefinition(name, BuiltInParameter.INVALID, ParameterType.Length), 0.0));
            // A round opening is requested for the rectangular scene duct with a cut offset of
            // 0.1.
            var pair = new ElementPair(scene.Duct, scene.Wall) { CutOffset = 0.1, CurrentElementForm = OpeningShape.Round };
            pair.Dimentions = DimensionsInfo.GetDimmensions(pair.CuttingElement);
            var result = ElementChangeTypeResult.Updated;
            var t = new Transaction(scene.Doc, "insert");
            t.Start();
            Assert.True(pair.InsertUpdatePair(scene.Manager, false, ref result, false));
            var offset = pair.oElement.LookupParameter("Cut Offset");
            // Setting the offset to 0.5 makes FindChanges detect a change before the restoring
            // call.
            offset.Set(0.5);
            pair.FindChanges(scene.Manager, false);
            Assert.True(pair.InsertUpdatePair(scene.Manager, true, ref result, false));
            t.Commit();

            // The restored offset is 0.1 × √2 ≈ 0.1414 rather than the 0.1 given on the pair. For
            // a round opening around a rectangular duct, the offset comes back scaled by √2.
            Assert.Equal(0.1 * Math.Sqrt(2), offset.AsDouble(), 9);
        }

        [Fact]
        public void ResizingAnOpeningWithInstanceSizesGivesItTheWindowsWidthAndHeight()
        {
            var doc = new Document();
            var window = doc.Add(new FamilyInstance());
            // The window's built-in Width is 3.0 and its Height is 4.0. These are the sizes the
            // opening must take.
            window.AddParameter(RevitDocuments.BuiltIn("Width", BuiltInParameter.FAMILY_WIDTH_PARAM, ParameterType.Length, 3.0));
            window.AddParameter(RevitDocuments.BuiltIn("Height", BuiltInParameter.FAMILY_HEIGHT_PARAM, ParameterType.Length, 4.0));
            var opening = doc.Add(new FamilyInstance { Symbol = doc.Add(new FamilySymbol()) });
            // The opening's casework width, height and depth all start at 1.0, so a value of 3 or
            // 4 afterwards can only come from the window.
            foreach (var bip in new[] { BuiltInParameter.CASEWORK_WIDTH, BuiltInParameter.CASEWORK_HEIGHT, BuiltInParameter.CASEWORK_DEPTH })
                opening.AddParameter(RevitDocuments.BuiltIn(bip.ToString(), bip, ParameterType.Length, 1.0));
            // The pair is marked ChangeDimension, so InsertUpdateStructuralOpening resizes the
            // existing opening instead of placing a new one.
            var pair = new ElementPair { CuttingElement = new CuttingElement { oElement = window }, oElement = opening, PairStateType = ElementChangeType.ChangeDimension };
            var result = ElementChangeTypeResult.Inserted;
            var t = new Transaction(doc, "resize");
            t.Start();
            // The second argument is null here, and the call must still succeed.
            Assert.True(pair.InsertUpdateStructuralOpening(new CutDocumentManager(new UIApplication(doc)), null, ref result));
            t.Commit();

            // FAMILY_WIDTH_PARAM is copied to CASEWORK_WIDTH, and FAMILY_HEIGHT_PARAM to
            // CASEWORK_HEIGHT.
            Assert.Equal(3.0, opening.get_Parameter(BuiltInParameter.CASEWORK_WIDTH).AsDouble(), 6);
            Assert.Equal(4.0, opening.get_Parameter(BuiltInParameter.CASEWORK_HEIGHT).AsDouble(), 6);
        }

        [Fact]
        public void DeletedPairRemovesItsOpening()
        {
            var scene = new OpeningScene();
            var result = ElementChangeTypeResult.Inserted;
            var pair = scene.Insert(ref result);
            // Marking the pair Delete turns the next InsertUpdatePair into a removal.
            pair.PairStateType = ElementChangeType.Delete;
            var t = new Transaction(scene.Doc);
            t.Start();
            Assert.True(pair.InsertUpdatePair(scene.Manager, false, ref result, false));
            t.Commit();
            // The opening's id no longer resolves in the document, and the result switches from
            // Inserted to Updated.
            Assert.Null(scene.Doc.GetElement(pair.oElement.Id));
            Assert.Equal(ElementChangeTypeResult.Updated, result);
        }

        [Fact]
        public void ChangePriorityPutsFamilyFirstAndJoinsSizeWithPosition()
        {
            // n fills the nine argument positions that carry no change.
            var n = ElementChangeType.None;
            // ChangeFamily wins over ChangeDimension.
            Assert.Equal(ElementChangeType.ChangeFamily, ElementPair.DefineChangeTypeByPriority(ElementChangeType.ChangeFamily, n, n, n, n, ElementChangeType.ChangeDimension, n, n, n));
            // A size change and a position change together become ChangePositionSize, which
            // outranks the MEP system name change given alongside them.
            Assert.Equal(ElementChangeType.ChangePositionSize, ElementPair.DefineChangeTypeByPriority(n, n, ElementChangeType.CHangeMepSystemName, n, n, ElementChangeType.ChangeDimension, ElementChangeType.ChangePosition, n, n));
            // ChangeCutOffset outranks ChangeMepSystemClassification.
            Assert.Equal(ElementChangeType.ChangeCutOffset, ElementPair.DefineChangeTypeByPriority(n, ElementChangeType.ChangeMepSystemClassification, n, n, ElementChangeType.ChangeCutOffset, n, n, n, n));
            // When every argument is None, the result is None.
            Assert.Equal(n, ElementPair.DefineChangeTypeByPriority(n, n, n, n, n, n, n, n, n));
        }

        [Fact]
        public void GroupingKeysPairsByHostThenByCuttingCategory()
        {
            // a and c share host-b and the same category, and b sits alone on host-a with another
            // category.
            var a = Pair("host-b", -2008000, "Ducts", ElementCategory.RoundDuct);
            var b = Pair("host-a", -2008044, "Pipes", ElementCategory.PipesOther);
            var c = Pair("host-b", -2008000, "Ducts", ElementCategory.RoundDuct);

            var byHost = ElementPair.GroupByHost(new List<ElementPair> { a, b, c });
            // The keys come out as host-a, host-b even though the list starts with a host-b pair.
            Assert.Equal(new[] { "host-a", "host-b" }, byHost.Keys);
            // Within a host, pairs keep their list order.
            Assert.Equal(new[] { a, c }, byHost["host-b"]);

            // Regrouping by category gives two entries, one for each category id.
            var byCategory = ElementPair.GroupByCategory(byHost);
            Assert.Equal(2, byCategory.Count);
            // The lookup key is a new CategoryInfo that carries only the Id, and it still finds
            // the entry, so the keys match on Id alone.
            Assert.Equal(new[] { a, c }, byCategory[new CategoryInfo { Id = -2008000 }]["host-b"]);
            // An empty list gives null rather than an empty dictionary, and so does a list whose
            // only pair has no host.
            Assert.Null(ElementPair.GroupByHost(new List<ElementPair>()));
            Assert.Null(ElementPair.GroupByHost(new List<ElementPair> { new ElementPair() }));
        }

        [Fact]
        public void GroupingByHostLeavesOutOnlyThePairsWithoutAHost()
        {
            var a = Pair("host-a", -2008000, "Ducts", ElementCategory.RoundDuct);
            // This pair has a HostElement whose GUID is null. It differs from the bare new
            // ElementPair(), which has no HostElement at all.
            var noGuid = Pair(null, -2008000, "Ducts", ElementCategory.RoundDuct);

            // Both kinds of hostless pair are dropped, and only a remains under host-a.
            var byHost = ElementPair.GroupByHost(new List<ElementPair> { a, new ElementPair(), noGuid });
            Assert.Equal(new[] { a }, byHost["host-a"]);
            Assert.Single(byHost);
        }

        [Fact]
        public void XmlPairMatchesTheModelPairOrOneOfItsSubPairs()
        {
            var xml = Pair("host", -2008000, "Ducts", ElementCategory.RoundDuct);
            // The model pair's host GUID and cutting GUID are upper-case copies of the XML pair's
            // values, so matching ignores case.
            var model = Pair("HOST", -2008000, "Ducts", ElementCategory.RoundDuct);
            model.CuttingElement.GUID = xml.CuttingElement.GUID.ToUpper();
            // The joined pair holds two sub-pairs, and only the second one matches the XML pair.
            var joined = new ElementPair { SubElementPairs = new List<ElementPair> { Pair("x", -2008000, "Ducts", ElementCategory.RoundDuct), model } };

            Assert.True(ElementPair.IsEqualOrSubOpening(xml, joined));
            // The lowest-level openings are the joined pair's sub-pairs, in their stored order.
            Assert.Equal(new[] { joined.SubElementPairs[0], model }, ElementPair.GetLowestLevelOpenings(joined));
            // Once the host GUID differs, the cutting GUID alone no longer produces a match.
            model.HostElement.GUID = "other";
            Assert.False(ElementPair.IsEqualOrSubOpening(xml, joined));
        }

        [Fact]
        public void XmlIfcPairMatchesTheModelPairByItsIfcGuidOnTheSameHost()
        {
            var xml = Pair("host", -2008000, "Ducts", ElementCategory.RoundDuct);
            // The category id and name differ from the XML pair's. Because both pairs are flagged
            // as IFC elements, they are compared by IFC GUID on the same host instead.
            var model = Pair("host", -2000151, "Generic Models", ElementCategory.RoundDuct);
            foreach (var pair in new[] { xml, model })
            {
                pair.CuttingElement.IsIFCElement = true;
                pair.CuttingElement.IFC_GUID = "2O2Fr$t4X7Zf8NOew3FLOH";
            }

            Assert.True(ElementPair.IsEqualOrSubOpening(xml, model));
            // A different IFC GUID string on the model pair breaks the match.
            model.CuttingElement.IFC_GUID = "0M6o7Znnv7hxsbWgeu7oQq";
            Assert.False(ElementPair.IsEqualOrSubOpening(xml, model));
        }

        [Fact]
        public void ObliqueCrossingWidensTheOpening()
        {
            // For these five inputs, the expected width is 2·√1.25 + 0.4 ≈ 2.636 and the expected
            // height is 0.8, which is twice 0.4.
            ElementPair.GetWHRecalculated(0.5, 0.4, 0.4, 0, 0.2, out var width, out var height);
            Assert.Equal(2 * Math.Sqrt(0.25 + 1.0) + 0.4, width, 9);
            Assert.Equal(0.8, height, 9);
        }

        [Fact]
        public void SavedPairsOpenFromXmlAndAMissingOrBrokenFileGivesNull()
        {
            // A fresh temporary folder keeps this file separate from other runs.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var path = Path.Combine(folder, "pairs.xml");
            var pair = Pair("host", -2008000, "Ducts", ElementCategory.RoundDuct);
            // After the round trip, the Level elevation system is expected to come back with the
            // code "LB".
            pair.ElevationSystem = CalculationSystem.Level;
            // Having a sub-pair makes the read pair report IsJoined.
            pair.SubElementPairs = new List<ElementPair> { Pair("host", -2008044, "Pipes", ElementCategory.PipesOther) };
            ApplicationData.SerializeXmlWithPath(new List<ElementPair> { pair }, path);

            var read = ElementPair.OpenXmlFile(path).Single();
            Assert.Equal(pair.PairGuid, read.PairGuid);
            Assert.Equal(pair.CuttingElement.GUID, read.CuttingElement.GUID);
            Assert.Equal("LB", read.ElevationCalculationCode);
            Assert.True(read.IsJoined);
            // A missing file gives null.
            Assert.Null(ElementPair.OpenXmlFile(Path.Combine(folder, "none.xml")));
            // Truncated XML also gives null instead of throwing.
            File.WriteAllText(path, "<ArrayOfElementPair><ElementPair>");
            Assert.Null(ElementPair.OpenXmlFile(path));
        }

        [Fact]
        public void ElevationOfAnOpeningIsWrittenAndRead()
        {
            var doc = new Document();
            // The opening stands at z = 3.5.
            var opening = doc.Add(new FamilyInstance { Category = new Category(BuiltInCategory.OST_GenericModel, "Generic Models"), Location = new LocationPoint { Point = new XYZ(1, 2, 3.5) } });
            opening.AddParameter(new Parameter(new InternalDefinition(GlobalParametersOpenings.ParameterName_OpeningElevation, BuiltInParameter.INVALID, ParameterType.Length), 0.0));
            // The project location's elevation of 100 is added only under the Shared system.
            doc.ActiveProjectLocation.Position.Elevation = 100;
            var pair = new ElementPair { oElement = opening, ElevationSystem = CalculationSystem.Shared };
            var t = new Transaction(doc);
            t.Start();
            // Shared gives 3.5 + 100 = 103.5, and Project gives 3.5. Both calls run inside a
            // started transaction on an opening that has the elevation parameter.
            Assert.Equal(103.5, pair.CalculateElevation(new UIApplication(doc), out _), 9);
            pair.ElevationSystem = CalculationSystem.Project;
            Assert.Equal(3.5, pair.CalculateElevation(new UIApplication(doc), out _), 9);
            t.Commit();
        }

        [Fact]
        public void StructuralOpeningSmallerThanItsWindowNeedsResizing()
        {
            var scene = new OpeningScene();
            var doc = scene.Doc;
            // The window and its opening share the point (5, 0, 3), and the opening is hosted by
            // the scene's wall.
            var window = doc.Add(new FamilyInstance { Category = new Category(BuiltInCategory.OST_Windows, "Windows"), Location = new LocationPoint { Point = new XYZ(5, 0, 3) } });
            var opening = doc.Add(new FamilyInstance { Host = scene.Wall, Category = new Category(BuiltInCategory.OST_GenericModel, "Generic Models"), Location = new LocationPoint { Point = new XYZ(5, 0, 3) } });
            // Both elements are 4.0 high, but the opening is only 2.0 wide against the window's
            // 3.0, so width alone triggers the resize.
            foreach (var (element, width) in new[] { (window, 3.0), (opening, 2.0) })
            {
                element.AddParameter(RevitDocuments.BuiltIn("Width", BuiltInParameter.FAMILY_WIDTH_PARAM, ParameterType.Length, width));
                element.AddParameter(RevitDocuments.BuiltIn("Height", BuiltInParameter.FAMILY_HEIGHT_PARAM, ParameterType.Length, 4.0));
            }
            var pair = new ElementPair(window, scene.Wall) { oElement = opening };
            // The state is reset to None, so ChangeDimension afterwards can only come from
            // FindStructuralChanges.
            pair.PairStateType = ElementChangeType.None;
            pair.FindStructuralChanges(scene.Manager);
            Assert.Equal(ElementChangeType.ChangeDimension, pair.PairStateType);
        }

        [Fact]
        public void DamperPairWithoutItsDamperIsDeleted()
        {
            var scene = new OpeningScene();
            var pair = new ElementPair(scene.Duct, scene.Wall);
            // The MappingInfo is empty, and the duct pair has no damper. The pair is expected to
            // be marked Delete.
            pair.FindDamperChanges(scene.Manager, new MappingInfo());
            Assert.Equal(ElementChangeType.Delete, pair.PairStateType);
        }

        [Fact]
        public void CuttingElementComparerKeepsOnePairPerCuttingElement()
        {
            var a = Pair("h1", 1, "c", ElementCategory.None);
            var b = Pair("h2", 1, "c", ElementCategory.None);
            // Copying the GUID and Id makes b's cutting element identical to a's, while the two
            // hosts stay different.
            b.CuttingElement.GUID = a.CuttingElement.GUID;
            b.CuttingElement.Id = a.CuttingElement.Id;
            // The cutting comparer folds a and b into one pair, but the host comparer keeps both
            // because h1 and h2 differ.
            Assert.Single(new[] { a, b }.Distinct(new CuttingElementPairComparer()));
            Assert.Equal(2, new[] { a, b }.Distinct(new HostElementPairComparer()).Count());
        }
    }

    /// <summary>Shares the opening family names held in Constants with the other class of this collection.</summary>
    [Collection("Part011Constants")]
    public class Part011SettingsTests
    {
        /// <summary>
        /// Each call creates a new empty temporary folder, so no saved settings carry over between
        /// tests.
        /// </summary>
        static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        [Fact]
        public void OpeningFamilyNamesDefaultSaveAndOpenAgain()
        {
            var folder = NewFolder();
            // With no file in the folder, the imperial defaults are returned.
            var config = SelectedOpeningFamilyNames.OpenConfig(folder, DisplayUnit.IMPERIAL);
            Assert.Equal("I_Round Face Opening", config.RoundOpeningName);
            Assert.Equal("Rectangular Face Opening", Constants.Rectangular_Face_Opening_SymbolName);

            // The saved name carries an "M_" prefix. After saving, Constants holds the symbol name
            // without that prefix.
            config.RectOpeningName = "M_Rectangular Face Opening 2";
            config.SaveConfig();
            var reopened = SelectedOpeningFamilyNames.OpenConfig(folder, DisplayUnit.IMPERIAL);
            Assert.Equal("M_Rectangular Face Opening 2", reopened.RectOpeningName);
            Assert.Equal("Rectangular Face Opening 2", Constants.Rectangular_Face_Opening_SymbolName);
            // Reopens in METRIC after the checks; the return value is not used.
            SelectedOpeningFamilyNames.OpenConfig(folder, DisplayUnit.METRIC);
        }

        [Fact]
        public void BrokenOpeningFamilyNamesFileIsRewrittenWithDefaults()
        {
            var folder = NewFolder();
            // The settings file name is "METRIC_" followed by FileName.
            var path = Path.Combine(folder, "METRIC_" + SelectedOpeningFamilyNames.FileName);
            File.WriteAllText(path, "<SelectedOpeningFamilyNames><RoundOpeningName>");
            // The first open of the truncated file gives null. A second open in the same folder
            // gives the metric defaults, so the failed read leaves a readable file behind.
            Assert.Null(SelectedOpeningFamilyNames.OpenConfig(folder, DisplayUnit.METRIC));
            Assert.Equal("M_Rectangular Face Opening", SelectedOpeningFamilyNames.OpenConfig(folder, DisplayUnit.METRIC).RectOpeningName);
        }

        [Fact]
        public void LibraryScanListsFamiliesInNaturalOrderAndPicksTheFirst()
        {
            var folder = NewFolder();
            // The family files are empty, so only their names are scanned.
            foreach (var name in new[] { "Round Opening 10", "Round Opening 2", "Rectangular Opening", "Other" })
                File.WriteAllText(Path.Combine(folder, name + ".rfa"), "");
            // "gone" is not in the folder, while "Rectangular Opening" is.
            var config = new SelectedOpeningFamilyNames { RoundOpeningName = "gone", RectOpeningName = "Rectangular Opening" };

            Assert.True(config.ExtractAvailableFamiliesAndCheckSelected(folder));
            // Natural order puts "Round Opening 2" before "Round Opening 10", whereas plain
            // ordinal comparison would put "10" first.
            Assert.Equal(new[] { "Round Opening 2", "Round Opening 10" }, config.RoundOpenings);
            // The missing round selection is replaced by the first listed round family.
            Assert.Equal("Round Opening 2", config.RoundOpeningName);
            // A folder with no families makes the scan return false.
            Assert.False(new SelectedOpeningFamilyNames().ExtractAvailableFamiliesAndCheckSelected(NewFolder()));
            SelectedOpeningFamilyNames.OpenConfig(NewFolder(), DisplayUnit.METRIC);
        }

        [Fact]
        public void EnumTryParseTakesNameOrDescription()
        {
            // "Rectangular" matches Rectangle by its description, and "Round" matches by its
            // member name.
            Assert.True(Constants.EnumTryParse("Rectangular", out OpeningShape byDescription));
            Assert.Equal(OpeningShape.Rectangle, byDescription);
            Assert.True(Constants.EnumTryParse("Round", out OpeningShape byName));
            Assert.Equal(OpeningShape.Round, byName);
            // Matching is case-sensitive, so "round" fails, and the out value is
            // OpeningShape.Rectangle.
            Assert.False(Constants.EnumTryParse("round", out OpeningShape none));
            Assert.Equal(OpeningShape.Rectangle, none);
        }

        [Fact]
        public void CategoryRulesGiveShapesAndHosts()
        {
            // Conduits allow Round and then Rectangle, in that order.
            Assert.Equal(new[] { OpeningShape.Round, OpeningShape.Rectangle }, Constants.GetAvailableShapesForElementCategory(ElementCategory.Conduits).ToArray());
            Assert.Equal(ElementCategory.PipesSanitary, Constants.GetElementCategoryEnumByPipingSystemType(Autodesk.Revit.DB.Plumbing.PipeSystemType.Vent));
            // Exactly 7 host categories are predefined for cutting.
            Assert.Equal(7, GlobalParametersOpenings.PredefinedHostCategoriesToCut().Count);
            Assert.Equal("messageHostIsFaceWall", ExcludeReason.HostIsFaceWall.GetMultilanguageString());
            // GetHostError has an empty exclusion message.
            Assert.Equal("", GlobalParametersOpenings.GetExcludeReasonMessage(ExcludeReason.GetHostError));
        }

        [Fact]
        public void DamperMappingIsKeptInTheProject()
        {
            var doc = new Document();
            // The mapping holds a single item whose TypeName is "R".
            var mapping = new MappingInfo { Items = { new MappingItem { HostTypeName = "Basic", Shape = 1, FamilyName = "Damper", TypeName = "R" } } };
            var t = new Transaction(doc);
            t.Start();
            // The write happens inside a started transaction. Reading back from the same document
            // returns the item, and a new document returns null.
            MappingPersistance.WriteElementPairCollectionForDocument(doc, mapping);
            t.Commit();
            Assert.Equal("R", MappingPersistance.ReadDampertMappingInfoForDocument(doc).Items.Single().TypeName);
            Assert.Null(MappingPersistance.ReadDampertMappingInfoForDocument(new Document()));
        }
    }

    /// <summary>
    /// Checks that a shared parameter defined into a temporary file is bound to wall instances
    /// only, and that the application's shared parameter file setting is put back afterwards.
    /// </summary>
    public class Part011SharedParameterTests
    {
        [Fact]
        public void ASharedParameterBoundInAProjectReachesTheChosenCategoriesInstancesOnly()
        {
            var doc = new Document();
            // The wall and its type share the walls category, and the door has its own category.
            var walls = doc.Settings.Categories[BuiltInCategory.OST_Walls];
            var wall = doc.Add(new Wall { Category = walls });
            var wallType = doc.Add(new WallType { Category = walls });
            var door = doc.Add(new FamilyInstance { Category = doc.Settings.Categories[BuiltInCategory.OST_Doors] });
            var categories = new CategorySet();
            categories.Insert(walls);
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            doc.Application.SharedParametersFilename = "/before.txt";
            var t = new Transaction(doc);
            t.Start();
            // The definition places "Fire" as Text in PG_DATA for the walls category set, under
            // the group "Openings" in the temporary file.
            SharedParameters.CreateSharedParametersNew(doc, file, "Openings", new Dictionary<string, SharedParameters.Definition> { ["Fire"] = new SharedParameters.Definition("Fire", ParameterType.Text, categories, BuiltInParameterGroup.PG_DATA, true, false) }, true);
            t.Commit();

            // The wall instance gets a shared parameter in PG_DATA. The wall type and the door get
            // none.
            var parameter = wall.LookupParameter("Fire");
            Assert.True(parameter.IsShared);
            Assert.Equal(BuiltInParameterGroup.PG_DATA, parameter.Definition.ParameterGroup);
            Assert.Null(wallType.LookupParameter("Fire"));
            Assert.Null(door.LookupParameter("Fire"));
            // The parameter's definition is the same object as the one stored in the shared
            // parameter file under Openings.
            Assert.Same(parameter.Definition, doc.Application.SharedParameterFiles[file].Groups["Openings"].Definitions["Fire"]);
            Assert.Equal("/before.txt", doc.Application.SharedParametersFilename);
        }
    }

    /// <summary>
    /// Checks wall layer extraction, how parts are bound to curved layers, and the virtual grid's
    /// group lookup within a space.
    /// </summary>
    public class Part011ProfileTests
    {
        [Fact]
        public void WallCoreLayerIsTheStructureLayerOnTheWallAxis()
        {
            var scene = new OpeningScene();
            // The scene wall's compound structure yields its three layers.
            var layers = HostObjectProfileUtilities.GetAllLayers(scene.Wall);
            Assert.Equal(3, layers.Count);
            var core = HostObjectProfileUtilities.GetCoreLayer(scene.Wall);
            Assert.Equal(MaterialFunctionAssignment.Structure, core.Layer.Function);
            Assert.True(core.IsInCoreBoundary);
            // The core layer's centre curve lies at Y 0, on the wall's location line.
            Assert.Equal(0, core.CenterCurve.GetEndPoint(0).Y, 9);
            Assert.True(HostObjectProfileUtilities.ValidateCoreLayers(scene.Wall, out _));
        }

        [Fact]
        public void PartsOnCurvedLayersGoToTheLayerWhoseArcTheirEdgesCross()
        {
            var doc = new Document();
            // Builds a part from a 0.2 × 0.5 × 3 box with its lower corner at (x, y, 0).
            Part Box(double x, double y) => doc.Add(new Part { Geometry = new GeometryElement(new[] { new Solid(Part005Beams.Box(new XYZ(x, y, 0), new XYZ(x + 0.2, y + 0.5, 3))) }) });
            // Inner spans x 4.9..5.1 at y 0.5. There, the radius-5 arc sits at x = √24.75 ≈ 4.975,
            // which lies inside the part.
            var inner = Box(4.9, 0.5);
            // Outer spans x 5.4..5.6. At y 0.5, the radius-5.5 arc sits at x = √30 ≈ 5.477, which
            // also lies inside.
            var outer = Box(5.4, 0.5);
            // This part spans y from -1 to -0.5. The quarter arcs run from angle 0 to π/2, where y
            // ≥ 0, so neither arc crosses it.
            var beyondTheArcs = Box(4.9, -1);
            // The two layers carry quarter arcs of radius 5.0 and 5.5 around the origin in the XY
            // plane.
            var layers = new[] { 5.0, 5.5 }.Select(r => new CompoundStructureLayerInfo(new CompoundStructureLayer(0.5, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId), Arc.Create(XYZ.Zero, r, 0, Math.PI / 2, XYZ.BasisX, XYZ.BasisY), 1, 0, true, false)).ToList();

            var bound = HostObjectProfileUtilities.BindLayersWithParts(doc, layers, new List<Part> { inner, outer, beyondTheArcs }, XYZ.BasisZ);
            // Each layer gets only the part its arc crosses, and the part beyond the arcs is bound
            // to neither layer.
            Assert.Equal(new[] { inner }, bound[0].Item2);
            Assert.Equal(new[] { outer }, bound[1].Item2);
        }

        [Fact]
        public void VirtualGridGroupHoldsTheGroupsInstancesInTheSpace()
        {
            var doc = new Document();
            var space = doc.Add(new Space());
            // Two instances share the space but belong to groups 7 and 8. Only the group-7
            // instance is returned, and the group id is passed as the string "7".
            var inGroup = doc.Add(new FamilyInstance { Space = space, GroupId = new ElementId(7) });
            doc.Add(new FamilyInstance { Space = space, GroupId = new ElementId(8) });
            Assert.Equal(new[] { inGroup }, new VirtualGridGroupingManager().GetGroupElementsVG(space, "7"));
        }
    }
}
