using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using RalveDex.Common.ChainedRules.Interfaces;
using RalveDex.Common.ValueProviders.Implementations.ElementsParametersProvider;
using RalveDex.Common.ValueProviders.Implementations.ElementValues;
using RalveDex.Common.ValueProviders.Interfaces;
using RalveDex.DebugUtilities;
using RalveDex.ElementExtentions.StorageClasses;
using RalveDex.ElementUtils;
using RalveDex.Geometry;
using RalveDex.Repository.Data.Factory.Interfaces;
using RalveDex.Repository.Data.Xml.Implemantations;
using RalveDex.Repository.Data.Xml.Interfaces;
using RalveDex.Repository.Repositories.Implementations;
using Xunit;
using static Tests.RevitDocuments;

namespace Tests
{
    public class DebugUtilitiesTests
    {
        /// <summary>
        /// ToString throws, so passing this object as an argument checks that WriteLine catches the
        /// failure rather than letting it escape. Record.Exception gives null only when the call
        /// throws nothing.
        /// </summary>
        class Faulty { public override string ToString() => throw new InvalidOperationException(); }

        [Fact]
        public void WriteLineSwallowsAFaultyToString() =>
            Assert.Null(Record.Exception(() => DebugUtils.WriteLine("source", new Exception(), new Faulty())));
    }

    public class GeometryTests
    {
        [Fact]
        public void LineComparerMatchesLinesByTheirEndPointsInOrder()
        {
            var a = Line.CreateBound(XYZ.Zero, new XYZ(1, 0, 0));
            var same = Line.CreateBound(XYZ.Zero, new XYZ(1, 0, 0));
            var reversed = Line.CreateBound(new XYZ(1, 0, 0), XYZ.Zero);
            // Distinct keeps a and reversed. same has a's end points in the same order, while
            // reversed has them swapped, so the comparer counts direction and the result is 2.
            var distinct = new[] { a, same, reversed }.Distinct(new LineComparer()).ToList();
            Assert.Equal(2, distinct.Count);
        }

        [Fact]
        public void ReferencePlaneIsCreatedAndNamedInsideATransactionOnly()
        {
            var doc = new Document();
            var view = doc.Add(new View());
            // No transaction has been started, so creation is expected to give null instead of a
            // plane.
            Assert.Null(ReferencePlaneUtils.CreateReferencePlane(doc, view, XYZ.Zero, XYZ.BasisX, XYZ.BasisZ, "outside"));
            using (var t = new Transaction(doc, "rp"))
            {
                t.Start();
                var rp = ReferencePlaneUtils.CreateReferencePlane(doc, view, XYZ.Zero, XYZ.BasisX, XYZ.BasisZ, "Axis");
                t.Commit();
                Assert.Equal("Axis", rp.Name);
                // GetElement must hand back the same instance, so the plane is really added to the
                // document and not just returned.
                Assert.Same(rp, doc.GetElement(rp.Id));
            }
        }
    }

    public class ElementExtentionsTests
    {
        [Fact]
        public void DeleteRemovesTheFirstItemWithTheSameUniqueId()
        {
            var data = new InsertedElementData();
            var related = new Element { UniqueId = "r" };
            data.AddItem(related, new Element { UniqueId = "x" });
            data.AddItem(related, new Element { UniqueId = "y" });
            // The Element passed here is a new object that only shares the UniqueId "x". Removing
            // it shows that the match is by UniqueId, not by reference, and that "y" under the
            // same related element stays.
            data.Delete(new Element { UniqueId = "x" });
            Assert.Equal("y", data.Items.Single().InsertedElement.UniqueId);
        }
    }

    public class WallUtilsTests
    {
        static (Document, WallType, Level) Project()
        {
            var doc = new Document();
            return (doc, doc.Add(new WallType()), doc.Add(new Level()));
        }

        [Fact]
        public void NewWallByCurveCreatesAFlippedWall()
        {
            var (doc, type, level) = Project();
            using (var t = new Transaction(doc))
            {
                t.Start();
                // The wall runs from (0,0,0) to (10,0,0), and with the flag the test name ties to
                // flipping set, its real orientation is expected to be (0,-1,0).
                var wall = WallUtils.NewWall(doc, Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), type, level, 3, 0, true, false);
                t.Commit();
                Assert.True(WallUtils.GetRealWallOrientation(wall).IsAlmostEqualTo(XYZ.BasisY.Negate()));
            }
        }

        [Fact]
        public void NewWallGivesNullOnAnOpenProfileOrOutsideATransaction()
        {
            var (doc, type, level) = Project();
            // The three segments go (0,0,0) to (1,0,0) to (1,0,1) to (0,0,2). The last end is not
            // the first start, so the profile is open and NewWall gives null even inside the
            // transaction.
            var open = new CurveArray();
            open.Append(Line.CreateBound(XYZ.Zero, XYZ.BasisX));
            open.Append(Line.CreateBound(XYZ.BasisX, new XYZ(1, 0, 1)));
            open.Append(Line.CreateBound(new XYZ(1, 0, 1), new XYZ(0, 0, 2)));
            using (var t = new Transaction(doc))
            {
                t.Start();
                Assert.Null(WallUtils.NewWall(doc, open, type, level, false, XYZ.BasisY));
                t.Commit();
            }
            // This call uses a valid line but runs after the transaction has ended, so null is
            // expected. A null wall is likewise expected to give a null orientation.
            Assert.Null(WallUtils.NewWall(doc, Line.CreateBound(XYZ.Zero, XYZ.BasisX), type, level, 3, 0, false, false));
            Assert.Null(WallUtils.GetRealWallOrientation(null));
        }
    }

    public class RepositoryTests
    {
        public class Settings { public string Name { get; set; } }

        class ReaderFactory : IFactory<IXmlReader<Settings>, string>
        {
            public IXmlReader<Settings> Construct(string path) => new XmlFullReader<Settings>(path);
        }

        class Defaults : IFactory<Settings>
        {
            public Settings Construct() => new Settings { Name = "default" };
        }

        [Fact]
        public void LoadWritesTheDefaultsForAMissingFileAndDeleteRemovesIt()
        {
            // A Guid-named folder that does not exist yet, so the first Load finds no file.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // With a defaults factory, loading a missing file returns the default Settings and
            // writes them to disk, as the next assertion checks.
            var repository = new XmlDirecotoryRepository<Settings>(folder, new ReaderFactory(), new Defaults());
            Assert.Equal("default", repository.Load("a.xml").Name);
            Assert.True(File.Exists(Path.Combine(folder, "a.xml")));
            Assert.True(repository.Save("a.xml", new Settings { Name = "saved" }));
            Assert.Equal("saved", repository.Load("a.xml").Name);
            Assert.True(repository.Delete("a.xml"));
            // The file is gone after the first Delete, so the second one reports false.
            Assert.False(repository.Delete("a.xml"));
            // Without a defaults factory, loading a missing file gives null.
            Assert.Null(new XmlDirecotoryRepository<Settings>(folder, new ReaderFactory()).Load("b.xml"));
        }
    }

    public class CommonTests
    {
        /// <summary>
        /// Returns the same string whatever the item is, so the result shows which provider in a
        /// chain answered.
        /// </summary>
        class Constant<T> : IValueProvider<T, string>
        {
            readonly string _value;
            public Constant(string value) { _value = value; }
            public string Provide(T item) => _value;
        }

        class Accessor : IValueGeterAndSetter<Element, object>
        {
            public IValueProvider<Element, Parameter> ParameterProvider { get; set; }
        }

        class AccessorFactory : IFactory<IValueGeterAndSetter<Element, object>, Parameter>
        {
            public IValueGeterAndSetter<Element, object> Construct(Parameter p) => new Accessor();
        }

        [Fact]
        public void ChainValueProviderFallsBackWhenThePredicateFails()
        {
            // 1 passes i > 0 and gets "positive" from ValueProvider. -1 fails the predicate and
            // falls to NextValueProvider, giving "other".
            var chain = new ChainValueProvider<int, string>
            {
                Predicate = i => i > 0,
                ValueProvider = new Constant<int>("positive"),
                NextValueProvider = new Constant<int>("other")
            };
            Assert.Equal("positive", chain.Provide(1));
            Assert.Equal("other", chain.Provide(-1));
        }

        /// <summary>
        /// One family (Author) and one symbol (built-in Manufacturer, shared Code) are shared by
        /// two wall instances. first has Mark, and second, in group 5, has Comment, so the two
        /// instances differ only in their own instance parameters.
        /// </summary>
        static Document Project(out FamilyInstance first, out FamilyInstance second)
        {
            var doc = new Document();
            var family = doc.Add(new Family());
            family.AddParameter(Text("Author", "me"));
            var symbol = doc.Add(new FamilySymbol { Family = family });
            symbol.AddParameter(BuiltIn("Manufacturer", BuiltInParameter.ALL_MODEL_MANUFACTURER, ParameterType.Text, "ACME"));
            symbol.AddParameter(new Parameter(new ExternalDefinition("Code", Guid.Empty, ParameterType.Text), "C1"));
            var category = new Category(BuiltInCategory.OST_Walls, "Walls");
            first = doc.Add(new FamilyInstance { Symbol = symbol, Category = category });
            first.AddParameter(Text("Mark", "1"));
            second = doc.Add(new FamilyInstance { Symbol = symbol, Category = category, GroupId = new ElementId(5) });
            second.AddParameter(Text("Comment", "grouped"));
            return doc;
        }

        [Fact]
        public void ElementsProviderOfTypeGivesEveryElementOfTheClass()
        {
            var doc = Project(out _, out _);
            // Only the two FamilyInstance elements count, not the Family or the FamilySymbol added
            // to the same document.
            Assert.Equal(2, new ElementsProviderOfType(typeof(FamilyInstance)).Provide(doc).Count);
        }

        [Fact]
        public void CategoryFamilyGuidKeyIsCategoryAndTypeManufacturer()
        {
            Project(out var first, out _);
            // The key is the category's integer value, a hyphen, then the type's Manufacturer
            // value "ACME".
            Assert.Equal($"{(int)BuiltInCategory.OST_Walls}-ACME", new CategoryFamilyGuidProvider().Provide(first));
        }

        [Fact]
        public void ParameterInfosAreKeyedOncePerSourceAndFindTheirParameter()
        {
            var doc = Project(out var first, out var second);
            var infos = new ElementsParametersInfoProvider(new CategoryFamilyGuidProvider(), new AccessorFactory())
                .Provide(new FamilyInstance[] { first, second }.Cast<Element>().ToList());

            // first gives four infos: Mark from the instance, Manufacturer and Code from the type,
            // and Author from the family. second has the same category and manufacturer and so the
            // same key, so its type and family parameters are not repeated and only Comment is
            // added. That makes five infos in this order, not eight.
            Assert.Equal(new[] { "Mark-Instance--1--1", "Manufacturer-Type--1--1002002",
                    "Code-TypeShared-" + Guid.Empty + "--1", "Author-Family--1--1", "Comment-Instance--1--1" },
                infos.Select(i => i.Guid));
            // Infos whose source ranks at or above Family are looked up on first. Instance infos
            // are looked up on their owner, Comment on second and Mark on first. Each lookup must
            // return the very Parameter the info holds.
            foreach (var info in infos)
                Assert.Same(info.P, info.ParameterProvider.ParameterProvider.Provide(info.Source >= ParameterSource.Family ? first : (info.Name == "Comment" ? second : first)));
            // A null element list gives an empty result rather than an exception.
            Assert.Empty(new ElementsParametersInfoProvider(new CategoryFamilyGuidProvider(), new AccessorFactory()).Provide(null));
        }
    }
}
