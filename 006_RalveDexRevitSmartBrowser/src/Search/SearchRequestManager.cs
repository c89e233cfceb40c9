/*
 * Holds the criteria for one search: a main text, search type and condition, plus a second text
 * and condition that SearchManager tests against the values of parameters matched by name.
 */
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace RalveDex.Revit.SmartBrowser.Search
{
    public class SearchRequestManager
    {
        public string SearchText { get; set; }
        public string SearchType { get; set; }
        public string SearchCondition { get; set; } 
        public string SearchTextAnd { get; set; }
        public string SearchTypeAnd { get; set; }
        public string SearchConditionAnd { get; set; }
    }

    /// <summary>
    /// Groups found types under a string key.
    /// </summary>
    public class SearchRezult
    {
        public Dictionary<string, List<oType>> FoundFamilies { get; set; } 
    }
}
