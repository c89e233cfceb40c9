/*
 * ElementPair links one cutting element to the host it passes through, and both wrappers get
 * copies of the pair's GUID. The static helpers build nested groupings in stages. GroupByHost keys
 * pairs by host GUID. GroupByElementCategory or GroupByCategory then key that result by the
 * cutting element's category. The matching GroupByInsulationThincnessElementCategoryAndHost
 * overload then keys it by insulation thickness. Other helpers turn pairs into ElementInfoCS rows,
 * mark IFC cutting elements, walk nested SubElementPairs, and match pairs read from XML against
 * pairs from the model. Nearly every method catches its own exceptions and returns null, false or
 * whatever it built before the failure.
 */
using RalveDex.ElementExtentions;
using RalveDex.ElementUtils.StorageClasses;
using RalveDex.Geometry;
using RalveDex.Revit.Extentions.Common.Openings;
using RalveDex.Revit.Extentions.CutOpening.Interfaces;
using RalveDex.Revit.Extentions.IFC;
using RalveDex.Utilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using MessageBox = System.Windows.MessageBox;

namespace RalveDex.Revit.Extentions.CutOpening.PersistenceData
{
    /// <summary>
    /// Contains two references to 
    /// a cutting element and his host element
    /// </summary>
    public partial class ElementPair : IPair
    {
        /// <summary>
        /// Starts at -1, the same value ResetOpening writes into Id to mean no opening element.
        /// </summary>
        int _id = -1;
        [XmlIgnore]
        public ElementChangeType PairStateTypeInSession = ElementChangeType.None;
        /// <summary>
        /// Serialized with the pair and starts empty on a new pair.
        /// </summary>
        public string MarkingValue = string.Empty;
        public CalculationSystem ElevationSystem = CalculationSystem.Project;
        public CalculationType ElevationPosition = CalculationType.Bottom;

        /// <summary>
        /// Not serialized, so every deserialized pair reads true until something sets it again.
        /// </summary>
        [XmlIgnore]
        public bool FullIntersect = true;
        /// <summary>
        /// ElementForm and CurrentElementForm both start as a rectangle and are serialized as
        /// separate values.
        /// </summary>
        public OpeningShape ElementForm = OpeningShape.Rectangle;
        public OpeningShape CurrentElementForm = OpeningShape.Rectangle;

        #region HelperVars

        string _cuttingElementCategoryName = "";

        #endregion

        #region Used for OpeningsByPairReportView

        /// <summary>
        /// HTML fragments for the opening-by-pair report. They start empty and nothing in this file
        /// fills them.
        /// </summary>
        string _htmlCutElementReportString = "";
        string _htmlHostElementReportString = "";

        #endregion

        #region Xml Serialization Property Workarounds


        #endregion

        /// <summary>
        /// Every other constructor chains here, so PairGuid exists before it is copied into the
        /// cutting and host wrappers.
        /// </summary>
        public ElementPair()
        {
            this.PairGuid = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The pipe becomes the cutting element and the host becomes the host element. Both receive
        /// the pair's GUID so either one can be traced back to this pair.
        /// </summary>
        public ElementPair(Element pipe, Element host)
            : this()
        {
            this.CuttingElement = new CuttingElement(pipe);
            this.CuttingElement.PairGuid = this.PairGuid;

            this.HostElement = new HostElement(host);
            this.HostElement.PairGuid = this.PairGuid;

            // An exception while reading the host's id is swallowed. OriginalId then keeps its
            // default and the pair is still returned.
            try
            {
                this.HostElement.OriginalId = host.Id.IntegerValue;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Same as the two-element constructor, but each wrapper also gets the DocumentInfo of the
        /// document its element comes from.
        /// </summary>
        public ElementPair(Element pipe, DocumentInfo pipeDocument, Element host, DocumentInfo hostDocument)
            : this()
        {
            this.CuttingElement = new CuttingElement(pipe, pipeDocument);
            this.CuttingElement.PairGuid = this.PairGuid;

            this.HostElement = new HostElement(host, hostDocument);
            this.HostElement.PairGuid = this.PairGuid;

            try
            {
                this.HostElement.OriginalId = host.Id.IntegerValue;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Builds a pair without a host, so HostElement stays null. GroupByHost leaves such a pair
        /// out.
        /// </summary>
        public ElementPair(Element pipe)
            : this()
        {
            this.CuttingElement = new CuttingElement(pipe);
            this.CuttingElement.PairGuid = this.PairGuid;
        }

        /// <summary>
        /// Clears only the pair's own link to its opening element (oElement, GUID and Id). The
        /// cutting and host wrappers are left as they are.
        /// </summary>
        public void ResetOpening()
        {
            oElement = null;
            GUID = "";
            Id = -1;
        }

        /// <summary>
        /// Returns elementPairs that are grouped by their related host element
        /// </summary>
        /// <param name="elementPairs"></param>
        /// <returns></returns>
        public static Dictionary<string, List<ElementPair>> GroupByHost(List<ElementPair> elementPairs)
        {
            // Stays null unless at least one pair has a host GUID.
            Dictionary<string, List<ElementPair>> retVal = null;
            try
            {
                // Pairs that share a host GUID end up in one list. Groups are ordered by that GUID
                // before the dictionary is built. Pairs without HostElement or host GUID are left
                // out, as the other grouping methods leave out pairs without a CuttingElement. A
                // null list makes this throw, and the method then returns null.
                IOrderedEnumerable<IGrouping<string, ElementPair>> groupedByParameterOrdered = elementPairs.Where(x => x.HostElement != null && x.HostElement.GUID != null).GroupBy(x => x.HostElement.GUID).OrderBy(g => g.Key);
                // Empty input, or input without any pair that has a host, gives null, not an empty
                // dictionary, unlike the other grouping methods. Callers must check for null.
                if (groupedByParameterOrdered != null && groupedByParameterOrdered.Count() > 0)
                    retVal = groupedByParameterOrdered.ToDictionary(g => g.Key, g => g.ToList());
            }
            catch (Exception) { }
            return retVal;
        }

        /// <summary>
        /// Turns host GUID to pairs into category to host GUID to pairs. The category comes from
        /// each pair's cutting element. Example: host A holds p1 (category X) and p2 (category Y),
        /// and host B holds p3 (category X); the result is {X:{A:[p1], B:[p3]}, Y:{A:[p2]}}. Null
        /// or empty input returns an empty dictionary, not null. An exception partway through
        /// returns what was built so far.
        /// </summary>
        public static Dictionary<ElementCategory, Dictionary<string, List<ElementPair>>> GroupByElementCategory(Dictionary<string, List<ElementPair>> groupedPairsByHost)
        {
            Dictionary<ElementCategory, Dictionary<string, List<ElementPair>>> retVal = new Dictionary<ElementCategory, Dictionary<string, List<ElementPair>>>();
            try
            {
                if (groupedPairsByHost != null && groupedPairsByHost.Count > 0)
                {
                    foreach (KeyValuePair<string, List<ElementPair>> collection in groupedPairsByHost)
                    {

                        //!!! Be aware that Catergory for Hosts is always the same and is set to ElementCategory.Wall. 
                        //!!!That's why we look at pair.CuttingElement.Category instead of pair.Category
                        if (collection.Value != null)
                        {
                            foreach (ElementPair pair in collection.Value)
                            {
                                if (pair.CuttingElement != null)
                                {
                                    // A category key is created the first time a cutting element
                                    // of that category is met. A host key inside it is created
                                    // only when that host has such a pair, so there are no empty
                                    // lists.
                                    ElementCategory catKey = pair.CuttingElement.ElementCategory;
                                    if (!retVal.ContainsKey(pair.CuttingElement.ElementCategory))
                                    {
                                        retVal.Add(pair.CuttingElement.ElementCategory, new Dictionary<string, List<ElementPair>>());
                                    }
                                    if (!retVal[catKey].ContainsKey(collection.Key))
                                    {
                                        retVal[catKey].Add(collection.Key, new List<ElementPair>());
                                    }

                                    retVal[catKey][collection.Key].Add(pair);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            return retVal;
        }
        /// <summary>
        /// Same regrouping as GroupByElementCategory, but keyed by the cutting element's
        /// CategoryInfo. Two keys count as one only when CategoryInfo's own equality says so.
        /// </summary>
        public static Dictionary<CategoryInfo, Dictionary<string, List<ElementPair>>> GroupByCategory(Dictionary<string, List<ElementPair>> groupedPairsByHost)
        {
            Dictionary<CategoryInfo, Dictionary<string, List<ElementPair>>> retVal = new Dictionary<CategoryInfo, Dictionary<string, List<ElementPair>>>();
            try
            {
                if (groupedPairsByHost != null && groupedPairsByHost.Count > 0)
                {
                    foreach (KeyValuePair<string, List<ElementPair>> collection in groupedPairsByHost)
                    {

                        //!!! Be aware that Catergory for Hosts is always the same and is set to ElementCategory.Wall. 
                        //!!!That's why we look at pair.CuttingElement.Category instead of pair.Category
                        if (collection.Value != null)
                        {
                            foreach (ElementPair pair in collection.Value)
                            {
                                if (pair.CuttingElement != null)
                                {
                                    CategoryInfo catKey = pair.CuttingElement.Category;
                                    if (!retVal.ContainsKey(pair.CuttingElement.Category))
                                    {
                                        retVal.Add(pair.CuttingElement.Category, new Dictionary<string, List<ElementPair>>());
                                    }
                                    if (!retVal[catKey].ContainsKey(collection.Key))
                                    {
                                        retVal[catKey].Add(collection.Key, new List<ElementPair>());
                                    }

                                    retVal[catKey][collection.Key].Add(pair);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            return retVal;
        }

        /// <summary>
        /// Adds an outer level keyed by insulation thickness on top of a category, host and pairs
        /// grouping. Thickness keys are matched with DoubleUtilities.IsDoublesEqual, so a value
        /// close to an existing key joins that key's group. Pairs without a CuttingElement are
        /// skipped. A null JoinerySettings throws, and the method then returns the partial result.
        /// </summary>
        public static Dictionary<Double, Dictionary<ElementCategory, Dictionary<string, List<RalveDex.Revit.Extentions.CutOpening.PersistenceData.ElementPair>>>> GroupByInsulationThincnessElementCategoryAndHost(Dictionary<ElementCategory, Dictionary<string, List<RalveDex.Revit.Extentions.CutOpening.PersistenceData.ElementPair>>> groupedByElementCatgoryAndHost)
        {
            Dictionary<double, Dictionary<ElementCategory, Dictionary<string, List<RalveDex.Revit.Extentions.CutOpening.PersistenceData.ElementPair>>>> retVal = new Dictionary<double, Dictionary<ElementCategory, Dictionary<string, List<RalveDex.Revit.Extentions.CutOpening.PersistenceData.ElementPair>>>>();
            try
            {
                if (groupedByElementCatgoryAndHost != null && groupedByElementCatgoryAndHost.Count > 0)
                {
                    foreach (KeyValuePair<ElementCategory, Dictionary<string, List<RalveDex.Revit.Extentions.CutOpening.PersistenceData.ElementPair>>> insulationCollection in groupedByElementCatgoryAndHost)
                    {
                        if (insulationCollection.Value != null)
                        {
                            foreach (KeyValuePair<string, List<RalveDex.Revit.Extentions.CutOpening.PersistenceData.ElementPair>> collectionDict in insulationCollection.Value)
                            {
                                if (collectionDict.Value != null)
                                {
                                    foreach (RalveDex.Revit.Extentions.CutOpening.PersistenceData.ElementPair pair in collectionDict.Value)
                                    {
                                        if(pair.CuttingElement != null)
                                        {
                                            // Each pair is placed by its own configured thickness
                                            // unless that thickness counts as zero.
                                            double insulationThincness = pair.JoinerySettings.InsulationThicknessByConfig;
                                            if(RalveDex.Utilities.DoubleUtilities.IsDoublesEqual(insulationThincness, 0))
                                            {
                                                //in case insulationThinckness is 0.0 set it to the second insulation thincness witch is others then 0
                                                if (collectionDict.Value.Any(p => !RalveDex.Utilities.DoubleUtilities.IsDoublesEqual(p.JoinerySettings.InsulationThicknessByConfig, 0)))
                                                {
                                                    // The substitute is the smallest non-zero thickness
                                                    // in the same host list. Example: a host list with
                                                    // 0, 0.05 and 0.03 puts the zero pair under 0.03. If
                                                    // every pair in that host list is zero, the pair
                                                    // stays under 0.
                                                    insulationThincness = collectionDict.Value.Where(p => !RalveDex.Utilities.DoubleUtilities.IsDoublesEqual(p.JoinerySettings.InsulationThicknessByConfig, 0)).Select(p => p.JoinerySettings.InsulationThicknessByConfig).OrderBy(t => t).FirstOrDefault();
                                                }
                                            }

                                            // Compared with tolerance instead of ContainsKey, so
                                            // no near-duplicate thickness keys are added.
                                            if (!retVal.Keys.Any(k => RalveDex.Utilities.DoubleUtilities.IsDoublesEqual(k, insulationThincness)))
                                            {
                                                retVal.Add(insulationThincness, new Dictionary<ElementCategory, Dictionary<string, List<RalveDex.Revit.Extentions.CutOpening.PersistenceData.ElementPair>>>());
                                            }
                                            //The Same procedrue as in Group By ElementCategory from here on
                                            foreach (KeyValuePair<double, Dictionary<ElementCategory, Dictionary<string, List<RalveDex.Revit.Extentions.CutOpening.PersistenceData.ElementPair>>>> kvp in retVal)
                                            {
                                                // Every key is scanned, and the pair goes into the
                                                // group whose key equals the thickness within
                                                // tolerance. The category and host levels are then
                                                // created on demand, as in the plain category
                                                // grouping.
                                                if (RalveDex.Utilities.DoubleUtilities.IsDoublesEqual(kvp.Key, insulationThincness))
                                                {
                                                    if (!kvp.Value.ContainsKey(insulationCollection.Key))
                                                    {
                                                        kvp.Value.Add(pair.CuttingElement.ElementCategory, new Dictionary<string, List<RalveDex.Revit.Extentions.CutOpening.PersistenceData.ElementPair>>());
                                                    }
                                                    if (!kvp.Value[insulationCollection.Key].ContainsKey(collectionDict.Key))
                                                    {
                                                        kvp.Value[insulationCollection.Key].Add(collectionDict.Key, new List<RalveDex.Revit.Extentions.CutOpening.PersistenceData.ElementPair>());
                                                    }
                                                    kvp.Value[insulationCollection.Key][collectionDict.Key].Add(pair);
                                                }
                                            }
                                        }
                                    }


                                }

                            }

                        }
                    }
                }
            }
            catch (Exception) { }
            return retVal;
        }
        /// <summary>
        /// The CategoryInfo form of the insulation grouping. It takes the output of GroupByCategory
        /// and follows the same steps, including replacing a zero thickness with the smallest
        /// non-zero one from the same host list.
        /// </summary>
        public static Dictionary<Double, Dictionary<RalveDex.Revit.Extentions.CutOpening.PersistenceData.CategoryInfo, Dictionary<string, List<RalveDex.Revit.Extentions.CutOpening.PersistenceData.ElementPair>>>> GroupByInsulationThincnessElementCategoryAndHost(Dictionary<RalveDex.Revit.Extentions.CutOpening.PersistenceData.CategoryInfo, Dictionary<string, List<RalveDex.Revit.Extentions.CutOpening.PersistenceData.ElementPair>>> groupedByElementCatgoryAndHost)
        {
            Dictionary<double, Dictionary<RalveDex.Revit.Extentions.CutOpening.PersistenceData.CategoryInfo, Dictionary<string, List<RalveDex.Revit.Extentions.CutOpening.PersistenceData.ElementPair>>>> retVal = new Dictionary<double, Dictionary<CategoryInfo, Dictionary<string, List<RalveDex.Revit.Extentions.CutOpening.PersistenceData.ElementPair>>>>();
            try
            {
                if (groupedByElementCatgoryAndHost != null && groupedByElementCatgoryAndHost.Count > 0)
                {
                    foreach (KeyValuePair<RalveDex.Revit.Extentions.CutOpening.PersistenceData.CategoryInfo, Dictionary<string, List<RalveDex.Revit.Extentions.CutOpening.PersistenceData.ElementPair>>> insulationCollection in groupedByElementCatgoryAndHost)
                    {
                        if (insulationCollection.Value != null)
                        {
                            foreach (KeyValuePair<string, List<global::RalveDex.Revit.Extentions.CutOpening.PersistenceData.ElementPair>> collectionDict in insulationCollection.Value)
                            {
                                if (collectionDict.Value != null)
                                {
                                    foreach (RalveDex.Revit.Extentions.CutOpening.PersistenceData.ElementPair pair in collectionDict.Value)
                                    {
                                        if (pair.CuttingElement != null)
                                        {
                                            // The thickness is read from the pair's
                                            // JoinerySettings, the same source as in the
                                            // ElementCategory overload.
                                            double insulationThincness = pair.JoinerySettings.InsulationThicknessByConfig;
                                            if (RalveDex.Utilities.DoubleUtilities.IsDoublesEqual(insulationThincness, 0))
                                            {
                                                //in case insulationThinckness is 0.0 set it to the second insulation thincness witch is others then 0
                                                if (collectionDict.Value.Any(p => !RalveDex.Utilities.DoubleUtilities.IsDoublesEqual(p.JoinerySettings.InsulationThicknessByConfig, 0)))
                                                {
                                                    insulationThincness = collectionDict.Value.Where(p => !RalveDex.Utilities.DoubleUtilities.IsDoublesEqual(p.JoinerySettings.InsulationThicknessByConfig, 0)).Select(p => p.JoinerySettings.InsulationThicknessByConfig).OrderBy(t => t).FirstOrDefault();
                                                }
                                            }

                                            // A thickness within tolerance of an existing key
                                            // reuses that key and does not create a new group.
                                            if (!retVal.Keys.Any(k => RalveDex.Utilities.DoubleUtilities.IsDoublesEqual(k, insulationThincness)))
                                            {
                                                retVal.Add(insulationThincness, new Dictionary<RalveDex.Revit.Extentions.CutOpening.PersistenceData.CategoryInfo, Dictionary<string, List<RalveDex.Revit.Extentions.CutOpening.PersistenceData.ElementPair>>>());
                                            }
                                            //The Same procedrue as in Group By ElementCategory from here on
                                            foreach (KeyValuePair<double, Dictionary<RalveDex.Revit.Extentions.CutOpening.PersistenceData.CategoryInfo, Dictionary<string, List<RalveDex.Revit.Extentions.CutOpening.PersistenceData.ElementPair>>>> kvp in retVal)
                                            {
                                                if (RalveDex.Utilities.DoubleUtilities.IsDoublesEqual(kvp.Key, insulationThincness))
                                                {
                                                    if (!kvp.Value.ContainsKey(insulationCollection.Key))
                                                    {
                                                        kvp.Value.Add(pair.CuttingElement.Category, new Dictionary<string, List<global::RalveDex.Revit.Extentions.CutOpening.PersistenceData.ElementPair>>());
                                                    }
                                                    if (!kvp.Value[insulationCollection.Key].ContainsKey(collectionDict.Key))
                                                    {
                                                        kvp.Value[insulationCollection.Key].Add(collectionDict.Key, new List<global::RalveDex.Revit.Extentions.CutOpening.PersistenceData.ElementPair>());
                                                    }
                                                    kvp.Value[insulationCollection.Key][collectionDict.Key].Add(pair);
                                                }
                                            }
                                        }
                                    }


                                }

                            }

                        }
                    }
                }
            }
            catch (Exception) { }
            return retVal;
        }

        /// <summary>
        /// Builds a plane through origin, spanned by the pair's HeightVector and WidthVector as
        /// plain XYZ values. It returns null if origin or either vector is null, or if building the
        /// plane throws.
        /// </summary>
        public Plane GetHostPlane(XYZ origin, bool inverted = true)
        {
            try
            {
                if (origin != null && WidthVector != null && HeightVector != null)
                {
                    return RalveDex.Geometry.PlaneUtils.NewPlane(HeightVector.GetXYZ(), WidthVector.GetXYZ(), origin);

                }
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Deserializes a whole List&lt;ElementPair&gt; from the file. It returns null on any read
        /// or parse error, or when the result is not that list type.
        /// </summary>
        public static List<ElementPair> OpenXmlFile(string filePath)
        {


            try
            {
                return RalveDex.Utilities.AppDomainUtils.ApplicationData.DeserializeXmlFromPath(typeof(List<ElementPair>), filePath) as List<ElementPair>;
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Each pair gives up to two entries, its host entry first and then its cutting entry.
        /// Example: two complete pairs give H1, C1, H2, C2. Null pairs are skipped. Null or empty
        /// input, or a failure on one side, gives fewer entries, never an exception.
        /// </summary>
        public static List<ElementInfoCS> ConvertElementPairsToElementInfoCSList(List<ElementPair> elementPairs, Document currentDoc)
        {
            List<ElementInfoCS> retVal = new List<ElementInfoCS>();
            try
            {
                if (!CollectionUtils.IsNullOrEmpty(elementPairs))
                {
                    foreach (ElementPair pair in elementPairs)
                    {
                        if (pair != null)
                        {
                            if (pair.HostElement != null)
                            {
                                try
                                {
                                    ElementInfoCS pairsHostElemenetInfo = GetPairsHostElementInfo(pair);
                                    if (pairsHostElemenetInfo != null)
                                    {
                                        try
                                        {
                                            // Entries whose element is linked into currentDoc are
                                            // marked ReadOnly. With no currentDoc or no element,
                                            // the entry stays editable.
                                            if (currentDoc != null && pairsHostElemenetInfo.Element != null && RalveDex.ElementUtils.DocumentUtils.IsElementLinked(pairsHostElemenetInfo.Element, currentDoc))
                                            {
                                                pairsHostElemenetInfo.ReadOnly = true;
                                            }
                                        }
                                        catch { }
                                        retVal.Add(pairsHostElemenetInfo);
                                    }
                                }
                                catch { }
                            }
                            if (pair.CuttingElement != null)
                            {
                                try
                                {
                                    ElementInfoCS pairsCuttingElementElemenetInfo = GetPairsCuttingElementInfo(pair);
                                    if (pairsCuttingElementElemenetInfo != null)
                                    {
                                        try
                                        {
                                            if (currentDoc != null && pairsCuttingElementElemenetInfo.Element != null && RalveDex.ElementUtils.DocumentUtils.IsElementLinked(pairsCuttingElementElemenetInfo.Element, currentDoc))
                                            {
                                                pairsCuttingElementElemenetInfo.ReadOnly = true;
                                            }
                                        }
                                        catch { }
                                        retVal.Add(pairsCuttingElementElemenetInfo);
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
            catch { }
            return retVal;
        }

        /// <summary>
        /// Returns an info with the pair in AdditionalData and the host wrapper in
        /// AdditionalElement. Init runs only when the host's element is available, so the info can
        /// exist without element data. A null pair throws to the caller, because the check sits
        /// outside the try.
        /// </summary>
        public static ElementInfoCS GetPairsHostElementInfo(ElementPair pair)
        {
            if (pair.HostElement != null)
            {
                try
                {
                    ElementInfoCS elementInfoCS = new ElementInfoCS();
                    if (pair.HostElement.oElement != null)
                    {
                        elementInfoCS.Init(pair.HostElement.oElement);
                    }
                    elementInfoCS.AdditionalData = pair;
                    elementInfoCS.AdditionalElement = pair.HostElement;
                    return elementInfoCS;
                }
                catch { }
            }
            return null;
        }

        /// <summary>
        /// The pair's own oElement (the field ResetOpening clears) is used before the cutting
        /// element's oElement. The cutting wrapper is always the AdditionalElement, whichever
        /// element initialized the info.
        /// </summary>
        public static ElementInfoCS GetPairsCuttingElementInfo(ElementPair pair)
        {
            if (pair.CuttingElement != null)
            {
                try
                {
                    ElementInfoCS elementInfoCS = new ElementInfoCS();
                    if (pair.oElement != null)
                    {
                        elementInfoCS.Init(pair.oElement);
                    }
                    else if (pair.CuttingElement.oElement != null)
                    {
                        elementInfoCS.Init(pair.CuttingElement.oElement);
                    }
                    elementInfoCS.AdditionalData = pair;
                    elementInfoCS.AdditionalElement = pair.CuttingElement;

                    return elementInfoCS;

                }
                catch { }
            }
            return null;
        }

        public static bool IsElementIFCElement(Element el, ElementPair oElementPair)
        {
            bool retVal = false;
            try
            {
                // Only elements that have an IFC GUID parameter, are a FamilyInstance or
                // DirectShape, and are in the predefined cutting categories are checked for IFC
                // insert data.
                Parameter ifcGUIDParam = RalveDex.ElementUtils.ParameterUtils.GetParameter(el, BuiltInParameter.IFC_GUID);
                if (ifcGUIDParam != null)
                {
                    if (el is FamilyInstance || el is Autodesk.Revit.DB.DirectShape)
                    {
                        if (GlobalParametersOpenings.predefinedCategoriesCutting.Contains(el.Category.Id.IntegerValue))
                        {
                            // The category id is cast to BuiltInCategory, which only makes sense
                            // for built-in categories. The membership check above limits this to
                            // the predefined list.
                            BuiltInCategory currentCategory = (BuiltInCategory)el.Category.Id.IntegerValue;
                            InsertElementData elementData = IfcGeometry.GetInsertElementData(el, currentCategory, false, true);
                            if (elementData != null)
                            {
                                // When insert data was found and IFC elements are enabled, the IFC
                                // data, IFC GUID and id are stored on the cutting element and the
                                // method returns true. When they are disabled, it returns false
                                // and leaves the cutting element's IFC fields as they were.
                                if (ElementChecker.ENABLE_IFC_ELEMENTS)
                                {
                                    oElementPair.CuttingElement.IsIFCElement = true;
                                    oElementPair.CuttingElement.IFCElementData = elementData;
                                    oElementPair.CuttingElement.IFC_GUID = RalveDex.ElementUtils.ParameterUtils.GetParameterValueString(el, BuiltInParameter.IFC_GUID);
                                    oElementPair.CuttingElement.Id = el.Id.IntegerValue;
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                                retVal = false;
                        }
                    }
                }
                // Reached when el does not qualify, or when it qualifies but no insert data could
                // be built. Both cases return false. In both cases the
                // IFC flag and data are cleared. A null Category or a null CuttingElement throws
                // and ends in the catch with false.
                oElementPair.CuttingElement.IsIFCElement = false;
                oElementPair.CuttingElement.IFCElementData = null;
            }
            catch (Exception) { };
            return retVal;
        }

        /// <summary>
        /// A pair counts as joined when it has at least one sub-pair. A null pair or a null
        /// SubElementPairs gives false.
        /// </summary>
        public static bool IsOpeningJoined(ElementPair elPair)
        {
            try
            {
                return !CollectionUtils.IsNullOrEmpty(elPair.SubElementPairs);
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Collects the leaf openings under a pair. A pair with no sub-pairs returns a list holding
        /// only itself. If the walk throws, the leaves found so far are returned.
        /// </summary>
        public static List<ElementPair> GetLowestLevelOpenings(ElementPair elementPair)
        {
            List<ElementPair> results = new List<ElementPair>();
            try
            {
                GetLowestLevel(elementPair, ref results);
            }
            catch { }
            return results;
        }

        /// <summary>
        /// Depth-first and in list order. Example: A with sub-pairs B and C, where B has D and E,
        /// gives [D, E, C]. The joined pairs A and B are not added. The list is shared through ref
        /// so every recursion level appends to the same list.
        /// </summary>
        public static void GetLowestLevel(ElementPair elementPair, ref List<ElementPair> lowestLevelOpenings)
        {
            if (IsOpeningJoined(elementPair))
            {
                foreach (ElementPair subElementPair in elementPair.SubElementPairs)
                {
                    GetLowestLevel(subElementPair, ref lowestLevelOpenings);
                }
            }
            else
                lowestLevelOpenings.Add(elementPair);

        }

        /// <summary>
        /// First test: cutting category name, cut category name and host Id must match. After that,
        /// a cutting or host GUID can only reject the match when both sides have one and they
        /// differ case-insensitively; a blank GUID on either side does not block it. If the first
        /// test fails, the pairs can still match as IFC elements with the same IFC GUID on the same
        /// host Id. A null CuttingElement, HostElement or Category throws and gives false.
        /// </summary>
        public static bool IsEqual(ElementPair xmlOpening, ElementPair rvtOpening)
        {
            try
            {
                if (xmlOpening != null && rvtOpening != null)
                {
                    //Category, cut category and host have to match before the GUIDs are compared
                    if (xmlOpening.CuttingElement.Category.Name == rvtOpening.CuttingElement.Category.Name && xmlOpening.CuttingElement.CutCategoryName == rvtOpening.CuttingElement.CutCategoryName && xmlOpening.HostElement.Id == rvtOpening.HostElement.Id && xmlOpening.HostElement.Id == rvtOpening.HostElement.Id)
                    {
                        // Example: an XML GUID in upper case and an RVT GUID in lower case still
                        // match, because both are lower-cased before the comparison.
                        if (!System.String.IsNullOrWhiteSpace(xmlOpening.CuttingElement.GUID))
                        {
                            if (!System.String.IsNullOrWhiteSpace(rvtOpening.CuttingElement.GUID))
                            {
                                if (xmlOpening.CuttingElement.GUID.ToLower() != rvtOpening.CuttingElement.GUID.ToLower())
                                {
                                    return false;
                                }
                            }
                            else if (!System.String.IsNullOrWhiteSpace(rvtOpening.CuttingElement.GUID) && xmlOpening.CuttingElement.GUID.ToLower() != rvtOpening.CuttingElement.GUID.ToLower())
                            {
                                return false;
                            }
                        }
                        // Same rule for the host GUID, checked only after the cutting GUIDs have
                        // not rejected the match.
                        if (!System.String.IsNullOrWhiteSpace(xmlOpening.HostElement.GUID))
                        {
                            if (!System.String.IsNullOrWhiteSpace(rvtOpening.HostElement.GUID))
                            {
                                if (xmlOpening.HostElement.GUID.ToLower() != rvtOpening.HostElement.GUID.ToLower())
                                {
                                    return false;
                                }
                            }
                            else if (!System.String.IsNullOrWhiteSpace(rvtOpening.HostElement.GUID) && xmlOpening.HostElement.GUID.ToLower() != rvtOpening.HostElement.GUID.ToLower())
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                    //IFC Element on the same host
                    if (xmlOpening.CuttingElement.IsIFCElement && !System.String.IsNullOrWhiteSpace(xmlOpening.CuttingElement.IFC_GUID) && xmlOpening.CuttingElement.IFC_GUID == rvtOpening.CuttingElement.IFC_GUID && xmlOpening.HostElement.Id == rvtOpening.HostElement.Id)
                    {
                        //if we found an ifc element witch match provide it
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// Tries rvtOpening and then, depth-first, each of its sub-pairs. It returns true at the
        /// first match. Only the RVT side is descended; xmlOpening is always compared as a whole.
        /// Any exception gives false.
        /// </summary>
        public static bool IsEqualOrSubOpening(ElementPair xmlOpening, ElementPair rvtOpening)
        {

            try
            {
                if (IsEqual(xmlOpening, rvtOpening))
                {
                    return true;
                }
                else if (rvtOpening.SubElementPairs != null && rvtOpening.SubElementPairs.Count > 0)
                {
                    foreach(ElementPair p in rvtOpening.SubElementPairs)
                    {
                        if(IsEqualOrSubOpening(xmlOpening, p))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
    }


}
