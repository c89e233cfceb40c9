/*
 * Builds beam geometry for the geometry analyzer tests as explicit lists of planar and cylindrical
 * faces, each bounded by closed polygons or circles made of two half arcs. Box gives the six faces
 * of an axis-aligned block. Drilled, Slotted, Notched, Profiled, Pocketed and Stepped each
 * describe the block 0..L by ±W/2 by 0..H with one cut, by adding faces or replacing some. AlongX
 * places each of these on the centre line from (0, 0, H/2) to (L, 0, H/2) and adds it to the given
 * Document with a single solid. Pocketed and Stepped tag their cut faces with the id of an
 * element, such as one built by Dovetail from a family symbol with CNC parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Tests
{
    /// <summary>Stand-in timber beams for the 005 tests: boxes along X (0..L, y ±W/2, z 0..H) with one cut each.</summary>
    static class Part005Beams
    {
        /// <summary>
        /// Length 4, width 0.5, height 1 and drill radius 0.1. The tests assert against these
        /// constants, e.g. a through drilling has depth H.
        /// </summary>
        public const double L = 4, W = 0.5, H = 1, R = 0.1;
        static readonly XYZ X = XYZ.BasisX, Y = XYZ.BasisY, Z = XYZ.BasisZ;

        public static XYZ P(double x, double y, double z) => new XYZ(x, y, z);

        /// <summary>
        /// Each point is joined to the next, and the modulo closes the loop from the last point
        /// back to the first. So n points give n lines; four corners give four edges.
        /// </summary>
        public static List<Curve> Poly(params XYZ[] p) => p.Select((a, i) => (Curve)Line.CreateBound(a, p[(i + 1) % p.Length])).ToList();

        static PlanarFace F(XYZ n, params List<Curve>[] loops) => new PlanarFace(n, loops);

        /// <summary>
        /// The circle is centred at (x, 0, z) in a horizontal plane. It is split into two half
        /// arcs, 0 to π and π to 2π, forming one loop of two curves.
        /// </summary>
        static List<Curve> Circle(double x, double z) =>
            new List<Curve> { Arc.Create(P(x, 0, z), R, 0, Math.PI, X, Y), Arc.Create(P(x, 0, z), R, Math.PI, 2 * Math.PI, X, Y) };

        /// <summary>The six faces of an axis-aligned box; extra loops may be cut into its top, bottom and back (y1) faces.</summary>
        public static List<Face> Box(XYZ a, XYZ b, List<Curve> topHole = null, List<Curve> bottomHole = null, List<Curve> backHole = null)
        {
            // A face gets the hole as a second loop only when one is given; a null argument keeps
            // just the outer loop.
            List<Curve>[] With(List<Curve> outer, List<Curve> hole) => hole == null ? new[] { outer } : new[] { outer, hole };
            // The order is top, bottom, the x = a.X end, the x = b.X end, front (y = a.Y), then
            // back (y = b.Y). Callers append their own faces after these six.
            return new List<Face>
            {
                F(Z, With(Poly(P(a.X, a.Y, b.Z), P(b.X, a.Y, b.Z), P(b.X, b.Y, b.Z), P(a.X, b.Y, b.Z)), topHole)),
                F(Z.Negate(), With(Poly(P(a.X, a.Y, a.Z), P(b.X, a.Y, a.Z), P(b.X, b.Y, a.Z), P(a.X, b.Y, a.Z)), bottomHole)),
                F(X.Negate(), Poly(P(a.X, a.Y, a.Z), P(a.X, b.Y, a.Z), P(a.X, b.Y, b.Z), P(a.X, a.Y, b.Z))),
                F(X, Poly(P(b.X, a.Y, a.Z), P(b.X, b.Y, a.Z), P(b.X, b.Y, b.Z), P(b.X, a.Y, b.Z))),
                F(Y.Negate(), Poly(P(a.X, a.Y, a.Z), P(b.X, a.Y, a.Z), P(b.X, a.Y, b.Z), P(a.X, a.Y, b.Z))),
                F(Y, With(Poly(P(a.X, b.Y, a.Z), P(b.X, b.Y, a.Z), P(b.X, b.Y, b.Z), P(a.X, b.Y, b.Z)), backHole)),
            };
        }

        /// <summary>
        /// The solid is built from whatever faces are passed. The position-vector tests pass an
        /// empty list and use only the location line.
        /// </summary>
        public static FamilyInstance Beam(Document doc, XYZ start, XYZ end, IEnumerable<Face> faces) =>
            doc.Add(new FamilyInstance { Location = new LocationCurve { Curve = Line.CreateBound(start, end) }, Geometry = new GeometryElement(new[] { new Solid(faces) }) });

        /// <summary>
        /// The centre line runs at mid-height on y = 0, so a parsed axis ends at (L, 0, H/2) = (4,
        /// 0, 0.5).
        /// </summary>
        static FamilyInstance AlongX(Document doc, IEnumerable<Face> faces) => Beam(doc, P(0, 0, H / 2), P(L, 0, H / 2), faces);

        /// <summary>A vertical drilling at x = 2 from the top, through the beam or 0.3 deep.</summary>
        public static FamilyInstance Drilled(Document doc, bool through)
        {
            // bottom is the height of the hole's floor: 0 for a through drilling, otherwise H −
            // 0.3 = 0.7, which gives a depth of 0.3.
            double bottom = through ? 0 : H - 0.3;
            // The top face always gets the circular hole at x = 2; the bottom face gets one only
            // when the drilling goes through.
            var faces = Box(P(0, -W / 2, 0), P(L, W / 2, H), Circle(2, H), through ? Circle(2, 0) : null);
            // The cylinder wall is bounded by two circles, one at the top and one at height
            // bottom.
            faces.Add(new CylindricalFace(P(2, 0, 0), Z, P(R, 0, 0), new[] { Circle(2, H), Circle(2, bottom) }));
            // A blind drilling also needs a flat floor facing up at height bottom. It is added
            // after the cylinder, so the last two faces are the cylinder and then the floor.
            if (!through) faces.Add(F(Z, Circle(2, bottom)));
            return AlongX(doc, faces);
        }

        /// <summary>A slot 0.2 wide and 0.6 deep in the end x = L, through the full height.</summary>
        public static FamilyInstance Slotted(Document doc)
        {
            // s = 0.1 is half the slot width (0.2 wide), e = L − 0.6 = 3.4 is where the slot ends
            // inside the beam, and w = 0.25 is half the beam width.
            double s = 0.1, e = L - 0.6, w = W / 2;
            // The outline runs along the front, into the slot mouth at y = −s, back to x = e,
            // across and out at y = s, then round the back: eight corners in all. The top and
            // bottom use it at different heights.
            List<Curve> Outline(double z) => Poly(P(0, -w, z), P(L, -w, z), P(L, -s, z), P(e, -s, z), P(e, s, z), P(L, s, z), P(L, w, z), P(0, w, z));
            // The end x = L is split into two faces either side of the slot. The slot adds two
            // side walls facing into it and a floor at x = e facing +X, ten faces in all.
            return AlongX(doc, new List<Face>
            {
                F(Z, Outline(H)), F(Z.Negate(), Outline(0)),
                F(X.Negate(), Poly(P(0, -w, 0), P(0, w, 0), P(0, w, H), P(0, -w, H))),
                F(X, Poly(P(L, -w, 0), P(L, -s, 0), P(L, -s, H), P(L, -w, H))),
                F(X, Poly(P(L, s, 0), P(L, w, 0), P(L, w, H), P(L, s, H))),
                F(Y.Negate(), Poly(P(0, -w, 0), P(L, -w, 0), P(L, -w, H), P(0, -w, H))),
                F(Y, Poly(P(0, w, 0), P(L, w, 0), P(L, w, H), P(0, w, H))),
                F(Y, Poly(P(e, -s, 0), P(L, -s, 0), P(L, -s, H), P(e, -s, H))),
                F(Y.Negate(), Poly(P(e, s, 0), P(L, s, 0), P(L, s, H), P(e, s, H))),
                F(X, Poly(P(e, -s, 0), P(e, s, 0), P(e, s, H), P(e, -s, H))),
            });
        }

        /// <summary>A notch x 1.5..2, y -W/2..0 through the full height: three walls, open to the front.</summary>
        public static FamilyInstance Notched(Document doc)
        {
            double w = W / 2;
            // The outline turns in from the front at x = 1.5 to y = 0 and back out at x = 2, so
            // the notch is open to the front, the top and the bottom.
            List<Curve> Outline(double z) => Poly(P(0, -w, z), P(1.5, -w, z), P(1.5, 0, z), P(2, 0, z), P(2, -w, z), P(L, -w, z), P(L, w, z), P(0, w, z));
            // The front is split into two pieces either side of the notch. The notch adds two end
            // walls facing each other and a back wall at y = 0 facing −Y.
            return AlongX(doc, new List<Face>
            {
                F(Z, Outline(H)), F(Z.Negate(), Outline(0)),
                F(X.Negate(), Poly(P(0, -w, 0), P(0, w, 0), P(0, w, H), P(0, -w, H))),
                F(X, Poly(P(L, -w, 0), P(L, w, 0), P(L, w, H), P(L, -w, H))),
                F(Y.Negate(), Poly(P(0, -w, 0), P(1.5, -w, 0), P(1.5, -w, H), P(0, -w, H))),
                F(Y.Negate(), Poly(P(2, -w, 0), P(L, -w, 0), P(L, -w, H), P(2, -w, H))),
                F(Y, Poly(P(0, w, 0), P(L, w, 0), P(L, w, H), P(0, w, H))),
                F(X, Poly(P(1.5, -w, 0), P(1.5, 0, 0), P(1.5, 0, H), P(1.5, -w, H))),
                F(X.Negate(), Poly(P(2, -w, 0), P(2, 0, 0), P(2, 0, H), P(2, -w, H))),
                F(Y.Negate(), Poly(P(1.5, 0, 0), P(2, 0, 0), P(2, 0, H), P(1.5, 0, H))),
            });
        }

        /// <summary>A beam whose side profile (x, z pairs, counter-clockwise) runs through the full width: the profile on front and back, a face for each of its edges.</summary>
        public static FamilyInstance Profiled(Document doc, params double[] xz)
        {
            double w = W / 2;
            // xz is read in pairs and an odd trailing value is ignored; e.g. 0, 0, L, 0 gives the
            // points (0, 0, 0) and (L, 0, 0).
            var p = Enumerable.Range(0, xz.Length / 2).Select(i => P(xz[2 * i], 0, xz[2 * i + 1])).ToList();
            XYZ At(XYZ a, double y) => P(a.X, y, a.Z);
            // The same profile polygon is placed at y = −w and y = w as the front and back faces.
            var faces = new List<Face> { F(Y.Negate(), Poly(p.Select(a => At(a, -w)).ToArray())), F(Y, Poly(p.Select(a => At(a, w)).ToArray())) };
            for (int i = 0; i < p.Count; i++)
            {
                XYZ a = p[i], b = p[(i + 1) % p.Count];
                // The normal of edge a→b is Y × (b − a). For the bottom edge from (0,0,0) to
                // (L,0,0), Y × X = −Z, pointing down and out of the beam, which holds only when
                // the profile runs counter-clockwise.
                faces.Add(F(Y.CrossProduct(b - a).Normalize(), Poly(At(a, -w), At(b, -w), At(b, w), At(a, w))));
            }
            return AlongX(doc, faces);
        }

        /// <summary>A dovetail family instance (CNC Type "BVX", CNC Command "Dovetail Mortise") at the point.</summary>
        public static FamilyInstance Dovetail(Document doc, XYZ at, XYZ facing)
        {
            // The symbol carries the parameters the filtering code looks at: CNC Type, CNC Command
            // and a length parameter CNC Width of 0.3.
            var symbol = doc.Add(new FamilySymbol());
            symbol.AddParameter(RevitDocuments.Text("CNC Type", "BVX"));
            symbol.AddParameter(RevitDocuments.Text("CNC Command", "Dovetail Mortise"));
            symbol.AddParameter(new Parameter(new InternalDefinition("CNC Width", BuiltInParameter.INVALID, ParameterType.Length), 0.3));
            // The instance has only a point and a facing direction and no geometry. It is tied to
            // a cut through the faces that list its id.
            return doc.Add(new FamilyInstance { Symbol = symbol, Location = new LocationPoint { Point = at }, FacingOrientation = facing });
        }

        /// <summary>A pocket x 1.5..2.5, z 0.25..0.75, 0.1 deep in the back face, made by the element.</summary>
        public static FamilyInstance Pocketed(Document doc, Element by)
        {
            // d = w − 0.1 = 0.15 is the height in y of the pocket floor, 0.1 inside the back face
            // at y = w = 0.25.
            double w = W / 2, d = w - 0.1;
            // The floor at y = d faces +Y, and the four walls face into the pocket; e.g. the wall
            // at x = 1.5 faces +X and the one at x = 2.5 faces −X.
            var cut = new List<Face>
            {
                F(Y, Poly(P(1.5, d, 0.25), P(2.5, d, 0.25), P(2.5, d, 0.75), P(1.5, d, 0.75))),
                F(X, Poly(P(1.5, d, 0.25), P(1.5, w, 0.25), P(1.5, w, 0.75), P(1.5, d, 0.75))),
                F(X.Negate(), Poly(P(2.5, d, 0.25), P(2.5, w, 0.25), P(2.5, w, 0.75), P(2.5, d, 0.75))),
                F(Z, Poly(P(1.5, d, 0.25), P(2.5, d, 0.25), P(2.5, w, 0.25), P(1.5, w, 0.25))),
                F(Z.Negate(), Poly(P(1.5, d, 0.75), P(2.5, d, 0.75), P(2.5, w, 0.75), P(1.5, w, 0.75))),
            };
            // Only these five lining faces list the element's id; the box faces do not.
            cut.ForEach(f => f.GeneratingElementIds.Add(by.Id));
            // The back face of the box gets a rectangular hole matching the pocket mouth, and the
            // lining faces follow the six box faces.
            return AlongX(doc, Box(P(0, -w, 0), P(L, w, H), backHole: Poly(P(1.5, w, 0.25), P(2.5, w, 0.25), P(2.5, w, 0.75), P(1.5, w, 0.75))).Concat(cut));
        }

        /// <summary>A step 0.2 by 0.2 off the top of the end x = L, made by the element.</summary>
        public static FamilyInstance Stepped(Document doc, Element by)
        {
            // s = L − 0.2 = 3.8 is where the step begins along x, and t = H − 0.2 = 0.8 is the
            // height of its floor.
            double w = W / 2, s = L - 0.2, t = H - 0.2;
            // The step floor at z = t faces up and its riser at x = s faces +X; both are tagged
            // with the element.
            var cut = new List<Face> { F(Z, Poly(P(s, -w, t), P(L, -w, t), P(L, w, t), P(s, w, t))), F(X, Poly(P(s, -w, t), P(s, w, t), P(s, w, H), P(s, -w, H))) };
            cut.ForEach(f => f.GeneratingElementIds.Add(by.Id));
            // The top stops at x = s and the end at x = L stops at z = t. The front and back are
            // six-corner outlines with the step removed from their upper corner at x = L.
            return AlongX(doc, new List<Face>
            {
                F(Z, Poly(P(0, -w, H), P(s, -w, H), P(s, w, H), P(0, w, H))),
                F(Z.Negate(), Poly(P(0, -w, 0), P(L, -w, 0), P(L, w, 0), P(0, w, 0))),
                F(X.Negate(), Poly(P(0, -w, 0), P(0, w, 0), P(0, w, H), P(0, -w, H))),
                F(X, Poly(P(L, -w, 0), P(L, w, 0), P(L, w, t), P(L, -w, t))),
                F(Y.Negate(), Poly(P(0, -w, 0), P(L, -w, 0), P(L, -w, t), P(s, -w, t), P(s, -w, H), P(0, -w, H))),
                F(Y, Poly(P(0, w, 0), P(L, w, 0), P(L, w, t), P(s, w, t), P(s, w, H), P(0, w, H))),
            }.Concat(cut));
        }
    }
}
