/*
 * Gathers the active project and the documents of its loaded links once, at construction. It then
 * resolves report titles, element ids and unique ids against that set, falling back to the project
 * or to a search across every document. It also tests elements against the cutting and host
 * category id sets, maps a cutting element's location curve into project coordinates through its
 * link transform, and picks the generic-model opening symbol for a shape. Links loaded after
 * construction are not in the lists.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Geometry;
using RalveDex.Revit.Extentions.Common.Openings;
using RalveDex.Revit.Extentions.CutOpening.PersistenceData;

namespace RalveDex.Revit.Extentions.CutOpening
{
    /// <summary>The open project with its linked documents, where cutting elements and hosts are looked up.</summary>
    public class CutDocumentManager
    {
        /// <summary>
        /// Needs an active UI document; its Document becomes the project that every fallback
        /// returns to.
        /// </summary>
        public CutDocumentManager(UIApplication uiApp)
        {
            UiApp = uiApp;
            CurrentProjectDocument = uiApp.ActiveUIDocument.Document;
            // Link instances whose document is not loaded (GetLinkDocument is null) are left out
            // entirely.
            LinkInstances = new FilteredElementCollector(CurrentProjectDocument).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>()
                .Where(l => l.GetLinkDocument() != null).ToList();
            AllDocuments = new List<Document> { CurrentProjectDocument };
            // The project comes first, so first-match searches prefer it. Distinct keeps a file
            // placed by several instances in AllDocuments once, while LinkInstances still holds
            // every instance.
            AllDocuments.AddRange(LinkInstances.Select(l => l.GetLinkDocument()).Distinct());
            CuttingCategories = GlobalParametersOpenings.predefinedCategoriesCutting;
            HostCategories = GlobalParametersOpenings.PredefinedHostCategoriesToCut();
        }

        public UIApplication UiApp { get; }
        public Document CurrentProjectDocument { get; }
        public List<Document> AllDocuments { get; }
        public List<RevitLinkInstance> LinkInstances { get; }
        public HashSet<int> CuttingCategories { get; }
        public HashSet<int> HostCategories { get; }

        /// <summary>
        /// Compares names without extension, and trims only the argument. For example, " Arch.rvt "
        /// becomes "Arch" and matches a document titled "Arch.rvt". A blank or null title never
        /// matches.
        /// </summary>
        static bool SameTitle(Document doc, string title) =>
            !string.IsNullOrWhiteSpace(title) && Path.GetFileNameWithoutExtension(doc.Title) == Path.GetFileNameWithoutExtension(title.Trim());

        /// <summary>The document whose title a report column names; the project itself when none matches.</summary>
        public Document GetDocumentByTitleOrDefault(string title) => AllDocuments.FirstOrDefault(d => SameTitle(d, title)) ?? CurrentProjectDocument;

        /// <summary>
        /// linkInstance is null when the title resolves to the project itself. For a file placed
        /// more than once, the first instance in LinkInstances is taken.
        /// </summary>
        public DocumentInfo GetDocumentInfoByTitleOrDefault(string title)
        {
            var document = GetDocumentByTitleOrDefault(title);
            return new DocumentInfo { document = document, linkInstance = LinkInstances.FirstOrDefault(l => l.GetLinkDocument() == document) };
        }

        /// <summary>
        /// Looks only in the project document, not in links.
        /// </summary>
        public Element GetElement(int id) => CurrentProjectDocument.GetElement(new ElementId(id));

        /// <summary>
        /// A null element, or one without a category, is never valid; the same holds for hosts on
        /// the next line.
        /// </summary>
        public bool IsValidCuttingElement(Element element) => element?.Category != null && CuttingCategories.Contains(element.Category.Id.IntegerValue);
        public bool IsValidHost(Element element) => element?.Category != null && HostCategories.Contains(element.Category.Id.IntegerValue);

        /// <summary>The pair's cutting element: the one it holds, else the one with its unique id in any document.</summary>
        public Element GetPipe(ElementPair pair) =>
            pair.CuttingElement.oElement ?? AllDocuments.Select(d => d.GetElement(pair.CuttingElement.GUID ?? "")).FirstOrDefault(e => e != null);

        /// <summary>
        /// A null id gives null. An element found in the given document wins. Otherwise every
        /// document is searched, project first. Integer ids are only unique within one document, so
        /// the fallback returns whichever document first has an element under that id.
        /// </summary>
        Element FromDocumentOrFallback(ElementId id, Document document)
        {
            if (id == null) return null;
            return document?.GetElement(id) ?? AllDocuments.Select(d => d.GetElement(id)).FirstOrDefault(e => e != null);
        }

        /// <summary>
        /// isSupported is overwritten on every call and is false when nothing is found. The element
        /// is returned even when it is not supported.
        /// </summary>
        public Element GetPipeFromPipeDocumentOrFallback(ElementId id, Document document, ref bool isSupported)
        {
            var element = FromDocumentOrFallback(id, document);
            isSupported = element != null && IsValidCuttingElement(element);
            return element;
        }

        public Element GetHostFromHostDocumentOrFallback(ElementId id, Document document, ref bool isSupported)
        {
            var element = FromDocumentOrFallback(id, document);
            isSupported = element != null && IsValidHost(element);
            return element;
        }

        /// <summary>The link instance that shows the pair's cutting element in the project; null when it is gone.</summary>
        public Element GetRVTInstanceForCuttingElement(ElementPair pair) =>
            LinkInstances.FirstOrDefault(l => l.UniqueId == pair.CuttingElement.LinkedDocInstancesGUID);

        /// <summary>The cutting element's location curve in project coordinates.</summary>
        public Curve GetLocationCurveForCuttingElement(Element element)
        {
            // A null curve is passed back as null.
            var curve = element.GetLocationCurveCurve();
            // Links are matched by document. An element of the project itself has no link, so its
            // curve is returned unchanged. For a multiply placed link, the first instance's
            // transform is used.
            var link = LinkInstances.FirstOrDefault(l => l.GetLinkDocument() == element.Document);
            return curve == null || link == null ? curve : curve.CreateTransformed(link.GetTransform());
        }

        /// <summary>
        /// Regenerates only the project, not the linked documents.
        /// </summary>
        public void RegenerateDocument() => CurrentProjectDocument.Regenerate();

        /// <summary>The generic-model opening symbol chosen for the shape (see SelectedOpeningFamilyNames).</summary>
        public static FamilySymbol GetOpeningSymbolByOpeningShape(Document document, OpeningShape shape)
        {
            // Any shape other than Round uses the rectangular family and type names.
            string family = shape == OpeningShape.Round ? Constants.Round_Face_Opening_RFA : Constants.Rectangular_Face_Opening_RFA;
            string symbol = shape == OpeningShape.Round ? Constants.Round_Face_Opening_SymbolName : Constants.Rectangular_Face_Opening_SymbolName;
            var symbols = new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_GenericModel)
                .Cast<FamilySymbol>().Where(s => s.Family?.Name == family).ToList();
            // Prefers the named type, else any type of that family. The result is null when the
            // family is not loaded.
            return symbols.FirstOrDefault(s => s.Name == symbol) ?? symbols.FirstOrDefault();
        }
    }
}
