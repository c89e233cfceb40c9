/*
 * Checks the face-point lookup on a family document: the first instance has no geometry and the
 * second holds the box from (1, 2, 3) to (2, 3, 4), so p1 comes back as (1, 2, 4) and p2 as p1
 * moved 0.01 along X.
 */
using Autodesk.Revit.DB;
using RalveDex.Revit.SmartBrowser.CommonFunctions;
using Xunit;
using static Tests.Part005Beams;

namespace Tests
{
    public class Part006FacePointTests
    {
        [Fact]
        public void TheFamilysFirstFacePointStartsTheMarkerLine()
        {
            var family = new Document { IsFamilyDocument = true };
            family.Add(new FamilyInstance());
            family.Add(new FamilyInstance { Geometry = new GeometryElement(new[] { new Solid(Box(P(1, 2, 3), P(2, 3, 4))) }) });
            XYZ p1 = XYZ.Zero, p2 = XYZ.BasisX;
            CommonFunctions.GetPointOfAnyFaceInFamilyDocument(family, ref p1, ref p2);
            Assert.True(P(1, 2, 4).IsAlmostEqualTo(p1));
            Assert.True(P(1.01, 2, 4).IsAlmostEqualTo(p2));
        }
    }
}
