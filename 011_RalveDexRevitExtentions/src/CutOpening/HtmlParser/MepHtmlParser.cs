/*
 * Reads an HTML table whose rows each name two elements and turns the rows into pairs of a cutting
 * element and a host element, resolved in the documents held by a CutDocumentManager. ReadHtml is
 * the entry point. It loads the file into a WinForms WebBrowser and waits for loading to finish.
 * CheckForHTMLFormat then decides from element categories whether column 1 or column 2 holds the
 * host, and CollectRelatedElementPairs parses every row with that column order. Rows whose
 * elements both resolve and are supported become result pairs that later get level data; the other
 * rows are reported through the caller's not-supported and not-found lists. Cells are parsed as
 * colon-separated text whose first segment is a document title and whose last segment is two
 * space-separated tokens ending in a numeric element id.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Ac.Mui;
using RalveDex.ElementUtils;
using RalveDex.Revit.Extentions.CutOpening.PersistenceData;
using RalveDex.Revit.Extentions.Utilities;
using RalveDex.Utilities;
using RalveDex.Utilities.AppDomainUtils;
using Autodesk.Revit.DB;
using RalveDex.Revit.Extentions.CutOpening.ModelAnylyzerForElementPair;
using RalveDex.Revit.Extentions.Common.Openings;
using System.Linq;
using RalveDex.ElementExtentions;

namespace RalveDex.Revit.Extentions.CutOpening.HtmlParser
{
    public class MepHtmlParser
    {
        /// <summary>
        /// Supplies every document, element and category lookup used here; ReadHtml does nothing
        /// and returns false while this or its AllDocuments is null.
        /// </summary>
        public CutDocumentManager CutDocuments;
        /// <summary>
        /// Browser whose loaded DOM is read; ReadHtml replaces it through LoadHtml whenever the
        /// path is not blank.
        /// </summary>
        private WebBrowser wbData;
        /// <summary>
        /// Set by ReadHtml to the detected column order: true when column 1 holds the host and
        /// column 2 the cutting element.
        /// </summary>
        public bool isLinkedInverseDoc;

        public MepHtmlParser(CutDocumentManager docManager)
        {
            CutDocuments = docManager;
        }

        /// <summary>
        /// Builds its own manager from the running application instead of sharing one.
        /// </summary>
        public MepHtmlParser(UIApplication uiApp)
        {
            CutDocuments = new CutDocumentManager(uiApp);
        }

        public void LoadHtml(string fullFilePath)
        {
            // Setting Url starts navigation without waiting for it, so the document is not ready
            // on return; ReadHtml pumps messages until ReadyState is Complete.
            wbData = new WebBrowser();
            wbData.Url = new Uri(fullFilePath);
        }

        /// <summary>
        /// Lets a caller supply a browser, but ReadHtml loads a new one through LoadHtml whenever
        /// the path is not blank, which replaces it.
        /// </summary>
        public void SetWebBrowser(WebBrowser wbData)
        {
            this.wbData = wbData;
        }

        private bool OpenHtmlDocument(ref string fullFilePath)
        {
            string extention = System.IO.Path.GetExtension(fullFilePath);
            // A file whose extension is not .htm or .html, compared case-insensitively, is copied
            // to isolated storage as tmp.html and loaded from there; false means the copy cannot
            // be found afterwards.
            if(extention.ToLower() != ".htm" && extention.ToLower() != ".html")
            {
                fullFilePath = ApplicationData.CopyFile2IsolatedStorage(fullFilePath, "tmp.html");
                if(!InputOutputUtilities.FileExists(fullFilePath))
                {
                    return false;
                }
            }

            // Only a non-blank path is loaded; a blank one leaves the current browser untouched.
            if(!string.IsNullOrWhiteSpace(fullFilePath))
            {
                LoadHtml(fullFilePath);
            }

            return true;
        }

        /// <summary>
        /// Fills relatedPairs with matched pairs and appends rejected rows to notFoundElements and
        /// notSupportedElements; either list may be null to skip collecting it. Returns true only
        /// when at least one pair matched. A missing file, missing documents, no HTML document, an
        /// undecidable column order or no matched rows all give false, though the rejection lists
        /// may already have been filled in the last case.
        /// </summary>
        public bool ReadHtml(ref List<ElementPair> relatedPairs, string fullFilePath,ref List<ElementPair> notFoundElements, ref List<ElementPair> notSupportedElements)
        {
            if(InputOutputUtilities.FileExists(fullFilePath) && CutDocuments != null && CutDocuments.AllDocuments != null)
            {
                if(OpenHtmlDocument(ref fullFilePath))
                {
                    try
                    {
                        // Pumps the message loop until the browser has finished loading, before
                        // rows are read; a failure here is ignored.
                        do
                        {
                            Application.DoEvents();
                        }
                        while (wbData.ReadyState != WebBrowserReadyState.Complete);
                    }
                    catch { }
                    HtmlDocument htmlDoc = wbData.Document;
                    if (htmlDoc == null)
                    {
                        return false;
                    }
                    // Every table row is taken, header rows included; rows that do not parse are
                    // skipped later without effect.
                    HtmlElementCollection htmlTableRowElems = htmlDoc.GetElementsByTagName("tr");
                    bool htmlIsOpeningToMEPHtml = false;
                    bool htmlIsNotValid = false;
                    // The ref flag becomes true only when some rule could decide the column order;
                    // the returned order is used only in that case.
                    htmlIsOpeningToMEPHtml = CheckForHTMLFormat(htmlTableRowElems,ref htmlIsNotValid);

                    // When no row decides the order, the file is rejected with a message before
                    // any row is parsed.
                    if (htmlIsNotValid == false)
                    {
                        MessageBoxUtilities.ShowMessage1(Ac.Mui.Localization.GetString("messageInterferenceCheckDataHasInvalidElementsPro"), MessageBoxIcon.Information, isInApp: true, isInFront: false);
                        return false;
                    }

                    isLinkedInverseDoc = htmlIsOpeningToMEPHtml;

                    // By default column 1 holds the cutting element and column 2 the host; a true
                    // result from CheckForHTMLFormat swaps them. Column 0 is never parsed.
                    int pipeColumnIndex = 1;
                    int hostColumnIndex = 2;
                    if (htmlIsOpeningToMEPHtml)
                    {
                        pipeColumnIndex = 2;
                        hostColumnIndex = 1;
                    }
                    relatedPairs = CollectRelatedElementPairs(htmlTableRowElems, pipeColumnIndex, hostColumnIndex,ref notFoundElements,ref notSupportedElements);
                    // Level data is added only to pairs whose cutting element GetPipe finds again
                    // and whose category is a cutting category. An exception for one pair is
                    // ignored, so the other pairs still get their level.
                    if (!CollectionUtils.IsNullOrEmpty(relatedPairs))
                    {
                        foreach (var cuttingPair in relatedPairs)
                        {
                            if (cuttingPair != null && cuttingPair.CuttingElement != null)
                            {
                                try
                                {
                                    var cuttingElem = CutDocuments.GetPipe(cuttingPair);
                                    if(cuttingElem != null && cuttingElem.Category != null && cuttingElem.Category.Id != null && CutDocuments.CuttingCategories.Contains(cuttingElem.Category.Id.IntegerValue))
                                    {
                                        var level = cuttingElem.GetLevel();
                                        if(level != null)
                                        {
                                            cuttingPair.LevelName = level.Name;
                                            cuttingPair.LevelElementElevetion = level.Elevation;
                                        }
                                    }
                                }
                                catch
                                { }
                            }
                        }
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Parses each row's cutting cell and host cell and resolves both elements in their named
        /// documents. A row becomes a returned pair when both elements resolve and are supported.
        /// It becomes a notSupportedElements entry when a resolved element is unsupported and that
        /// list is not null, and a notFoundElements entry otherwise. Rows whose cutting cell does
        /// not parse produce nothing.
        /// </summary>
        private List<ElementPair> CollectRelatedElementPairs(HtmlElementCollection htmlTableRowElems, int pipeColumnIndex, int hostColumnIndex,ref List<ElementPair> notFoundElements, ref List<ElementPair> notSupportedElements)
        {
            List<ElementPair> newInterferences = new List<ElementPair>();
            foreach(HtmlElement row in htmlTableRowElems)
            {
                Func<ElementPair,bool> wherePredicate = null;

                // Rows without enough cells are skipped.
                if (row.Children.Count <= pipeColumnIndex || row.Children.Count <= hostColumnIndex)
                {
                    continue;
                }
                HtmlElement pipeColumn = row.Children[pipeColumnIndex];
                if(pipeColumn.InnerText != null)
                {
                    // A cutting cell such as "A : B : Id 42" splits on ':' into three segments.
                    // The last one, trimmed, must split on spaces into exactly two tokens, and the
                    // second token, 42, becomes the id. A last segment like "Id 42 x" has three
                    // tokens, so the row is skipped.
                    string[] pipeColumnCell = pipeColumn.InnerText.Split(new char[] { ':' });
                    if(pipeColumnCell.Length > 1)
                    {
                        string[] idString = pipeColumnCell[pipeColumnCell.Length - 1].Trim().Split(new char[] { ' ' });
                        if(idString.Length == 2)
                        {
                            int id;
                            if(int.TryParse(idString[1],out id))
                            {
                                ElementId cuttingPipeId = new ElementId(id);
                                string[] hostColumnCell = row.Children[hostColumnIndex].InnerText.Split(new char[] { ':' });
                                string[] pipeWarptCell = row.Children[pipeColumnIndex].InnerText.Split(new char[] { ':' });
                            
                                // The first colon segment of each cell is the title used to look
                                // up that element's document.
                                var cuttingDocument = CutDocuments.GetDocumentInfoByTitleOrDefault(pipeWarptCell[0]);
                                var hostDocument = CutDocuments.GetDocumentInfoByTitleOrDefault(hostColumnCell[0]);

                                bool isCuttingElementSupported = true;
                                // Each lookup reports through its ref flag whether the returned
                                // element is of a supported kind; a null result is treated below
                                // as not found.
                                var cuttingElement = CutDocuments.GetPipeFromPipeDocumentOrFallback(cuttingPipeId,cuttingDocument.document,ref isCuttingElementSupported);
                                bool isHostElementSupported = true;
                                // A host cell whose last segment does not parse gives a null id
                                // here.
                                ElementId hostId = GetHostId(hostColumnCell);
                                var hostElement = CutDocuments.GetHostFromHostDocumentOrFallback(hostId,hostDocument.document,ref isHostElementSupported);

                                if(cuttingElement != null && isCuttingElementSupported && hostElement != null &&  isHostElementSupported)
                                {
                                    ElementPair newInterference = AddElementPair(cuttingElement, cuttingDocument, hostElement, hostDocument, hostColumnCell);
                                    if(newInterference != null)
                                    {
                                        // The raw cell texts are kept on the pair alongside the
                                        // resolved elements.
                                        newInterference.HtmlHostElementReportString = row.Children[hostColumnIndex].InnerText;
                                        newInterference.HtmlCutElementReportString = row.Children[pipeColumnIndex].InnerText;
                                        newInterference.CuttingElement.ElementCategory = Constants.GetElementCategoryEnumByPelreLiaCutElement(newInterference);                                        
                                        newInterferences.Add(newInterference);
                                    }
                                }
                                else
                                {
                                    if (notSupportedElements != null)
                                    {
                                        // Only an element that was found but is unsupported lands
                                        // here; rows with a missing element go on to the not-found
                                        // handling instead.
                                        if((!isCuttingElementSupported && cuttingElement != null) || !isHostElementSupported && hostElement != null)
                                        {
                                            var notSupportedElementPair = new ElementPair();
                                            CuttingElement cuttingElementTmp = new CuttingElement();
                                            cuttingElementTmp.ElementCategory = ElementCategory.None;
                                            // The cutting element's data is copied only when it is
                                            // itself supported, which is the case when the host
                                            // was the unsupported side; otherwise a placeholder
                                            // with category None is kept.
                                            if (isCuttingElementSupported && cuttingElement != null)
                                            {
                                                cuttingElementTmp = new CuttingElement(cuttingElement,cuttingDocument);
                                                ModelDataAnalyzer.FillInsulationThicness(notSupportedElementPair, cuttingElement);
                                            }
                                            notSupportedElementPair.CuttingElement = cuttingElementTmp;
                                            // The category name is the fourth segment from the
                                            // end: with six segments that is index 2. With four or
                                            // fewer segments, the first segment, the document
                                            // title, is used untrimmed.
                                            notSupportedElementPair.CuttingElementCategoryName = pipeWarptCell.Length - 4 <= 0 ? pipeWarptCell[0] : pipeWarptCell[(pipeWarptCell.Length - 4)].Trim();
                                            notSupportedElementPair.HtmlHostElementReportString = row.Children[hostColumnIndex].InnerText;
                                            notSupportedElementPair.HtmlCutElementReportString = row.Children[pipeColumnIndex].InnerText;

                                            notSupportedElementPair.ExcludeCategory = ExcludeCategory.NotSupportedElement;
                                            if (!isHostElementSupported)
                                            {
                                                notSupportedElementPair.ExcludeReason = ExcludeReason.HostElementNotSupportedInHtmlRead;
                                            }
                                            // When both sides are unsupported, this later
                                            // assignment wins, so the cutting-side reason is
                                            // recorded.
                                            if (!isCuttingElementSupported)
                                            {
                                                notSupportedElementPair.ExcludeReason = ExcludeReason.CuttingElementNotSupportedInHtmlRead;
                                            }

                                            notSupportedElements.Add(notSupportedElementPair);
                                            // Skips the not-found handling, so the row is listed
                                            // only once.
                                            continue;
                                        }
                                    }

                                    if (notFoundElements != null)
                                    {
                                        // Deduplicates by the raw cutting cell text, so several
                                        // rows with the same cutting cell add only one not-found
                                        // entry.
                                        wherePredicate = x => x.HtmlCutElementReportString == row.Children[pipeColumnIndex].InnerText;
                                        if (!notFoundElements.Any(wherePredicate))
                                        {
                                            var notFoundPair = new ElementPair();
                                            // A found cutting element is kept with its insulation
                                            // thickness and category even when its host is
                                            // missing; otherwise a None-category placeholder named
                                            // from the cell text is used, as in the not-supported
                                            // case.
                                            if (cuttingElement != null)
                                            {
                                                notFoundPair = new ElementPair(cuttingElement);
                                                ModelDataAnalyzer.FillInsulationThicness(notFoundPair, cuttingElement);
                                                notFoundPair.CuttingElement.ElementCategory = Constants.GetElementCategoryEnumByPelreLiaCutElement(notFoundPair);
                                            }
                                            else
                                            {
                                                CuttingElement cuttingElementTmp = new CuttingElement();
                                                cuttingElementTmp.ElementCategory = ElementCategory.None;
                                                notFoundPair.CuttingElement = cuttingElementTmp;
                                                notFoundPair.CuttingElementCategoryName = pipeWarptCell.Length - 4 <= 0 ? pipeWarptCell[0] : pipeWarptCell[(pipeWarptCell.Length - 4)].Trim();

                                            }

                                            
                                            notFoundPair.HtmlHostElementReportString = row.Children[hostColumnIndex].InnerText;
                                            notFoundPair.HtmlCutElementReportString = row.Children[pipeColumnIndex].InnerText;
                                            notFoundPair.ExcludeCategory = ExcludeCategory.NotFoundInModel;

                                            if (hostElement == null)
                                            {
                                                notFoundPair.ExcludeReason = ExcludeReason.HostElementNotFound;
                                            }
                                            // If both elements are missing, the cutting-side
                                            // reason overwrites the host-side one.
                                            if (cuttingElement == null)
                                            {
                                                notFoundPair.ExcludeReason = ExcludeReason.CuttingElementNotFound;
                                            }

                                            notFoundElements.Add(notFoundPair);
                                        }
                                    }
                                }
                                
                            }
                        }
                    }
                }   
            }
            return newInterferences;
        }

        /// <summary>
        /// Decides which column holds the host. The first row whose column-1 element is in the
        /// predefined host categories returns true; if instead its column-2 element is, the result
        /// is false. Rows where neither is are remembered as category pairs, and are matched
        /// against the manager's host and cutting categories only when no row decided.
        /// htmlWasChecked is set only when a rule decided; otherwise true is returned and the flag
        /// keeps the caller's value.
        /// </summary>
        private bool CheckForHTMLFormat(HtmlElementCollection htmlElems, ref bool htmlWasChecked)
        {
            bool checkResult = true;
            bool wasCheckedInRows = false;
            List<Tuple<int,int>> pairsOfChecked = new List<Tuple<int, int>>();
            foreach(HtmlElement row in htmlElems)
            {
                if(row != null && row.Children != null && row.Children.Count > 2)
                {
                    try
                    {
                        // Any exception in a row, such as an element without a category, is
                        // swallowed and the row is ignored.
                        Element leftElement = GetElementFromHtmlColumn(row.Children[1]);
                        Element rightElement = GetElementFromHtmlColumn(row.Children[2]);

                        if(leftElement != null && rightElement != null)
                        {
                            // Column 1 is tested first, so a row with predefined host categories
                            // on both sides counts as host on the left.
                            if(GlobalParametersOpenings.PredefinedHostCategoriesToCutList.Any(x=>x == leftElement.Category.Id.IntegerValue))
                            {
                                wasCheckedInRows = true;
                                checkResult = true;
                                htmlWasChecked = true;
                                break;
                            }
                            else if(GlobalParametersOpenings.PredefinedHostCategoriesToCutList.Any(x => x == rightElement.Category.Id.IntegerValue))
                            {
                                wasCheckedInRows = true;
                                checkResult = false;
                                htmlWasChecked = true;
                                break;
                            }
                            else
                            {
                                pairsOfChecked.Add(Tuple.Create(leftElement.Category.Id.IntegerValue, rightElement.Category.Id.IntegerValue));
                            }
                        }
                    }
                    catch { }
                }
            }

            if (!wasCheckedInRows)
            {
                // The cutting-left, host-right reading is tried before the reverse, so a file
                // holding rows of both kinds is read as host on the right.
                if (pairsOfChecked.Any(x => CutDocuments.HostCategories.Any(h => h == x.Item2) && CutDocuments.CuttingCategories.Any(c => c == x.Item1)))
                {
                    checkResult = false;
                    htmlWasChecked = true;
                }
                else if (pairsOfChecked.Any(x => CutDocuments.HostCategories.Any(h => h == x.Item1) && CutDocuments.CuttingCategories.Any(c => c == x.Item2)))
                {
                    checkResult = true;
                    htmlWasChecked = true;
                }
            }
            return checkResult;
        }

        /// <summary>
        /// Parses a cell the same way as the row parser and returns an element that is a valid
        /// cutting element or host, or null. When the first segment names a known document, the
        /// manager's GetElement is tried first. If that yields nothing valid, every document in
        /// AllDocuments is searched.
        /// </summary>
        private Element GetElementFromHtmlColumn(HtmlElement column)
        {
            Element result = null;
            if (column.InnerText != null)
            {
                string[] columnCell = column.InnerText.Split(new char[] { ':' });
                if (columnCell.Length > 1)
                {
                    string[] idString = columnCell[columnCell.Length - 1].Trim().Split(new char[] { ' ' });
                    if (idString.Length == 2)
                    {
                        int id;
                        if (int.TryParse(idString[1], out id))
                        {
                            Element resultElement = null;
                            Document document = CutDocuments.GetDocumentByTitleOrDefault(columnCell[0]);
                            bool elementWasFound = false;
                            if (document != null)
                            {
                                resultElement = CutDocuments.GetElement(id);
                                elementWasFound = resultElement != null ? CutDocuments.IsValidCuttingElement(resultElement) || CutDocuments.IsValidHost(resultElement) : false;
                            }

                            if (elementWasFound)
                            {
                                result = resultElement;
                            }
                            else
                            {
                                // There is no break, so a later document's valid match replaces an
                                // earlier one and the last match wins.
                                foreach(var doc in CutDocuments.AllDocuments)
                                {
                                    resultElement = doc.GetElement(new ElementId(id));
                                    if(resultElement != null && resultElement.Category !=null && resultElement.Category.Id != null)
                                    {
                                        if (CutDocuments.IsValidCuttingElement(resultElement) || CutDocuments.IsValidHost(resultElement))
                                        {
                                            result = resultElement;
                                        }
                                    }
                                }
                            }


                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the id from the last colon segment of a host cell, parsed the same way as the
        /// cutting cell. Returns null when that segment is not exactly two tokens, when the second
        /// token is not an integer, or when any exception occurs.
        /// </summary>
        private static ElementId GetHostId(string[] hostCell)
        {
            ElementId hostId = null;
            try
            {
                string[] idString = hostCell[hostCell.Length - 1].Trim().Split(new char[] { ' ' });
                int hostIdInteger;
                if (idString.Length == 2 && int.TryParse(idString[1], out hostIdInteger))
                {
                    hostId = new ElementId(hostIdInteger);
                }
            }
            catch { }  

            return hostId;
        }

        /// <summary>
        /// Builds the matched pair and fills its file names and category name from the host cell
        /// text. Returns null when either element is null. After showing a warning box, it also
        /// returns null when the host cell's last segment is not two space-separated tokens.
        /// </summary>
        private ElementPair AddElementPair(Element pipe, DocumentInfo pipeDocument, Element host, DocumentInfo hostDocument, string[] hostCell)
        {
            if(pipe != null && host != null)
            {
                string[] hostIdString = hostCell[hostCell.Length - 1].Trim().Split(new char[] { ' ' });
                int elementIdStartIndex = 0;
                if(hostIdString.Length != 2)
                {
                    MessageBox.Show(Ac.Mui.Localization.GetString("messageWrongFormat"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK,MessageBoxIcon.Warning);
                    return null;
                }

                ElementPair newInterference = new ElementPair(pipe, pipeDocument,host,hostDocument);
                // The cutting file name is the title of the document the element belongs to, not
                // the title read from the cell.
                newInterference.CuttingElement.RvtFileName = pipe.Document.Title;

                // The category name is the fourth segment from the end of the host cell, for
                // example index 2 of six segments; with four or fewer segments the first segment
                // stays.
                int hostCategoryIndex = hostCell.Length - 1 - 3;

                newInterference.CuttingElement.CutCategoryName = hostCell[elementIdStartIndex].Trim();
                if(hostCategoryIndex > 0)
                {
                    newInterference.CuttingElement.CutCategoryName = hostCell[hostCategoryIndex].Trim();
                }
                // The host file name is set only when the first segment contains ".rvt"; otherwise
                // it is left unchanged here.
                if(hostCell[0].Contains(".rvt"))
                {
                    newInterference.HostElement.RvtFileName = hostCell[0];
                }
                
                return newInterference;
            }

            return null;
        }

        /// <summary>
        /// Alternative orientation check that looks only at column 2. It returns false at the first
        /// row whose column-2 element is in a host category, and true with htmlWasChecked set when
        /// that element is in a cutting category. An element found in the titled document whose
        /// category is neither stops the document search, and the next row is tried. With no
        /// deciding row it returns true and leaves the flag unchanged.
        /// </summary>
        private bool CheckForHTMLFormatInitial(HtmlElementCollection htmlElems, ref bool htmlWasChecked)
        {
            bool result = true;
            List<Tuple<int, int>> cutDocSet = new List<Tuple<int, int>>();
            foreach (HtmlElement row in htmlElems)
            {
                if(row != null && row.Children != null && row.Children.Count > 2)
                {
                    try
                    {
                        var threeColumn = row.Children[2];
                        bool htmlWasChecked1 = false;
                        if (threeColumn.InnerText != null)
                        {
                            string[] thirdColumnCell = threeColumn.InnerText.Split(new char[] { ':' });
                            if (thirdColumnCell.Length > 1)
                            {
                                string[] idString = thirdColumnCell[thirdColumnCell.Length - 1].Trim().Split(new char[] { ' ' });
                                if (idString.Length == 2)
                                {
                                    int id;
                                    if (int.TryParse(idString[1], out id))
                                    {
                                        Element resultElement = null;
                                        Document document = CutDocuments.GetDocumentByTitleOrDefault(thirdColumnCell[0]);
                                        bool elementWasFound = false;
                                        if (document != null)
                                        {
                                            resultElement = CutDocuments.GetElement(id);
                                            elementWasFound = resultElement != null ? CutDocuments.IsValidCuttingElement(resultElement) || CutDocuments.IsValidHost(resultElement) : false;
                                        }
                                        
                                        if (elementWasFound)
                                        {
                                            if (resultElement != null && resultElement.Category != null && resultElement.Category.Id != null)
                                            {
                                                if (CutDocuments.HostCategories.Contains(resultElement.Category.Id.IntegerValue))
                                                {
                                                    result = false;
                                                    htmlWasChecked1 = true;
                                                    htmlWasChecked = true;
                                                    break;
                                                }
                                                else if (CutDocuments.CuttingCategories.Contains(resultElement.Category.Id.IntegerValue))
                                                {
                                                    htmlWasChecked1 = true;
                                                    htmlWasChecked = true;
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            foreach(var doc in CutDocuments.AllDocuments)
                                            {
                                                resultElement = doc.GetElement(new ElementId(id));
                                                if (resultElement != null && resultElement.Category != null && resultElement.Category.Id != null)
                                                {
                                                    if (CutDocuments.HostCategories.Contains(resultElement.Category.Id.IntegerValue))
                                                    {
                                                        result = false;
                                                        htmlWasChecked1 = true;
                                                        htmlWasChecked = true;
                                                        break;
                                                    }
                                                    else if(CutDocuments.CuttingCategories.Contains(resultElement.Category.Id.IntegerValue))
                                                    {
                                                        htmlWasChecked1 = true;
                                                        htmlWasChecked = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }                                    
                                    }
                                }
                            }
                        }
                        // The inner break only leaves the document loop, so this flag carries the
                        // decision out of the row loop.
                        if (htmlWasChecked1)
                        {
                            break;
                        }
                    }
                    catch{ }
                }
            }

            return result;
        }

    }
}
