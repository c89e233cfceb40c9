/*
 * Filters a list of family records by the criteria held in a SearchRequestManager. Search walks
 * every family once and picks a branch from SearchType: family name, type name, parameter name or
 * version value. Name and version matches add the family record itself. Type and parameter matches
 * add a shallow copy whose Types list holds only the matching types. CompareType compares single
 * values as text or as numbers, and the two parameter helpers test parameter names;
 * FindTypeParametersNamesForSearch returns the matching parameters so their values can be tested
 * against SearchTextAnd. Results collect in FoundFamilies, which only the constructor creates, so
 * repeated Search calls on one instance keep adding to the same list.
 */
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.Utilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RalveDex.Revit.SmartBrowser.Search
{
    public class SearchManager
    {
        /// <summary>
        /// Input records; Search reads them and only adds to FoundFamilies, never to this list.
        /// </summary>
        List<oFamily> Families { get; set; }

        SearchRequestManager SearchSettings { get; set; }

        /// <summary>
        /// Output list built up by Search. It is created once per instance and only appended to.
        /// </summary>
        List<oFamily> FoundFamilies { get; set; }

        public SearchManager(List<oFamily> families, SearchRequestManager searchSettings)
        {
            this.FoundFamilies = new List<oFamily>();
            this.Families = families;
            this.SearchSettings = searchSettings;
        }

        /// <summary>
        /// Perfoms the search.
        /// </summary>
        /// <returns></returns>
        public List<oFamily> Search()
        {
            // The count is read once, before the loop starts.
            for (int i = 0, n = this.Families.Count; i < n; i++)
            {
                // SearchType is matched case-insensitively against four constants. A family
                // matching none of them is skipped, so an unknown SearchType ends in a null
                // result.
                if (GlobalConstants.FamilyName.ToLower().Equals(SearchSettings.SearchType.ToLower()))
                {
                    // A family-name match is a text comparison (isDouble false), so ordering
                    // conditions such as is greater than never match here.
                    if (CompareType(SearchSettings.SearchText, Families[i].oFamilyName, false, 
                        SearchSettings.SearchCondition))
                    {
                        FoundFamilies.Add(Families[i]);
                    }
                }
                else if (GlobalConstants.FamilyType.ToLower().Equals(SearchSettings.SearchType.ToLower()))
                {
                    // A family with a null or empty Types list can never match a type-name search.
                    if (Families[i].Types != null && Families[i].Types.Count > 0)
                    {
                        List<oType> TypesFound = new List<oType>();
                        for (int j = 0; j < Families[i].Types.Count; j++)
                        {
                            if (CompareType(SearchSettings.SearchText, Families[i].Types[j].TypeName, false, 
                                SearchSettings.SearchCondition))
                            {
                                TypesFound.Add(Families[i].Types[j]);
                            }
                        }

                        if (TypesFound.Count > 0)
                        {
                            // The copy is given a new Types list that holds only the matched
                            // types, for example 2 of 5. The Types list of Families[i] is never
                            // reassigned here.
                            oFamily newFamily = Families[i].ShallowCopy();
                            newFamily.Types = TypesFound;
                            FoundFamilies.Add(newFamily);
                        }
                    }
                }
                else if (GlobalConstants.ParameterName.ToLower().Equals(SearchSettings.SearchType.ToLower()))
                {
                    if (Families[i].Types != null && Families[i].Types.Count > 0)
                    {
                        List<oType> TypesFound = new List<oType>();
                        for (int j = 0; j < Families[i].Types.Count; j++)
                        {
                            // With no second criterion, a type is kept when its parameter names
                            // satisfy SearchCondition. In this branch SearchText is compared only
                            // with names, never with values.
                            if (string.IsNullOrWhiteSpace(SearchSettings.SearchTextAnd) && 
                                CheckTypeParametersNamesForSearch(SearchSettings.SearchText, Families[i].Types[j], 
                                SearchSettings.SearchCondition))
                            {
                                TypesFound.Add(Families[i].Types[j]);
                            }
                            else if
                                (!string.IsNullOrWhiteSpace(SearchSettings.SearchTextAnd))
                            {
                                List<ParameterData> ParameterDataList = FindTypeParametersNamesForSearch(SearchSettings.SearchText, Families[i].Types[j],
                                    SearchSettings.SearchCondition);

                                // A null list, from an unknown condition or from does not contain
                                // when some name does contain the text, rejects the type.
                                if (!CollectionUtils.IsNullOrEmptyIList(ParameterDataList) && 
                                    ParameterDataList.Any(p => CompareType(SearchSettings.SearchTextAnd, 
                                    p.ParameterValue, p.ParameterIsDouble, SearchSettings.SearchConditionAnd)))
                                {
                                    TypesFound.Add(Families[i].Types[j]);
                                }
                            }
                        }

                        if (TypesFound.Count > 0)
                        {
                            oFamily newFamily = Families[i].ShallowCopy();
                            newFamily.Types = TypesFound;
                            FoundFamilies.Add(newFamily);
                        }
                    }
                }
                else if (GlobalConstants.VersionValue.ToLower().Equals(SearchSettings.SearchType.ToLower()))
                {
                    // Version values are compared as text, so "10" is not greater than "9" here;
                    // ordering conditions never match with isDouble false.
                    if (CompareType(SearchSettings.SearchText, Families[i].oVersion, false, SearchSettings.SearchCondition))
                    {
                        FoundFamilies.Add(Families[i]);
                    }
                }
            }

            // An empty search returns null, not an empty list, so callers must check for null.
            if (FoundFamilies.Count > 0)
            {
                return FoundFamilies;
            }
            return null;
        }

        /// <summary>
        /// Checks if the type parameters have a parameter which fits the search params.
        /// </summary>
        /// <param name="searchText"></param>
        /// <param name="type"></param>
        /// <param name="condition"></param>
        /// <returns></returns>
        private bool CheckTypeParametersNamesForSearch(string searchText, oType type, string condition)
        {
            // The search text is lowercased once, and each parameter name is lowercased per test,
            // making every condition case-insensitive.
            searchText = searchText.ToLower();

            if (GlobalConstants.equals.ToLower().Equals(condition.ToLower()))
            {
                return type.Parameters.Any(x => x.ParameterName.ToLower() == searchText);
            }
            else if (GlobalConstants.doesNotEqual.ToLower().Equals(condition.ToLower()))
            {
                // The negative conditions use All, so a type with no parameters satisfies them,
                // while the positive ones use Any and fail on it.
                return type.Parameters.All(x => x.ParameterName.ToLower() != searchText);
            }
            else if (GlobalConstants.contains.ToLower().Equals(condition.ToLower()))
            {
                return type.Parameters.Any(x => x.ParameterName.ToLower() == searchText || 
                    x.ParameterName.ToLower().Contains(searchText));
            }
            else if (GlobalConstants.doesNotContain.ToLower().Equals(condition.ToLower()))
            {
                return type.Parameters.All(x => x.ParameterName.ToLower() != searchText && 
                    !x.ParameterName.ToLower().Contains(searchText));
            }
            else if (GlobalConstants.beginsWith.ToLower().Equals(condition.ToLower()))
            {
                return type.Parameters.Any(x => x.ParameterName.ToLower().StartsWith(searchText));
            }
            else if (GlobalConstants.doesNotBeginWith.ToLower().Equals(condition.ToLower()))
            {
                return type.Parameters.All(x => !x.ParameterName.ToLower().StartsWith(searchText));
            }
            else if (GlobalConstants.endsWith.ToLower().Equals(condition.ToLower()))
            {
                return type.Parameters.Any(x => x.ParameterName.ToLower().EndsWith(searchText));
            }
            else if (GlobalConstants.doesNotEndWith.ToLower().Equals(condition.ToLower()))
            {
                return type.Parameters.All(x => !x.ParameterName.ToLower().EndsWith(searchText));
            }

            // An unrecognised condition matches nothing.
            return false;
        }

        /// <summary>
        /// Finds type parameter parameters which fits the search params.
        /// </summary>
        /// <param name="searchText"></param>
        /// <param name="type"></param>
        /// <param name="condition"></param>
        /// <returns></returns>
        private List<ParameterData> FindTypeParametersNamesForSearch(string searchText, oType type, string condition)
        {
            // Mirrors CheckTypeParametersNamesForSearch but returns the parameters that passed the
            // name test, so their values can be checked next.
            searchText = searchText.ToLower();

            if (GlobalConstants.equals.ToLower().Equals(condition.ToLower()))
            {
                return type.Parameters.FindAll(x => x.ParameterName.ToLower() == searchText);
            }
            else if (GlobalConstants.doesNotEqual.ToLower().Equals(condition.ToLower()))
            {
                return type.Parameters.FindAll(x => x.ParameterName.ToLower() != searchText);
            }
            else if (GlobalConstants.contains.ToLower().Equals(condition.ToLower()))
            {
                return type.Parameters.FindAll(x => x.ParameterName.ToLower() == searchText || 
                    x.ParameterName.ToLower().Contains(searchText));
            }
            else if (GlobalConstants.doesNotContain.ToLower().Equals(condition.ToLower()))
            {
                // Unlike the other negative conditions, this is all or nothing. Every parameter is
                // returned only when no name contains the text; otherwise control falls through to
                // the null return.
                if (type.Parameters.All(x => x.ParameterName.ToLower() != searchText && 
                    !x.ParameterName.ToLower().Contains(searchText)))
                {
                    // Returns a new list holding the same parameter objects.
                    return type.Parameters.Select(x => x).ToList();
                }
            }
            else if (GlobalConstants.beginsWith.ToLower().Equals(condition.ToLower()))
            {
                return type.Parameters.FindAll(x => x.ParameterName.ToLower().StartsWith(searchText));
            }
            else if (GlobalConstants.doesNotBeginWith.ToLower().Equals(condition.ToLower()))
            {
                return type.Parameters.FindAll(x => !x.ParameterName.ToLower().StartsWith(searchText));
            }
            else if (GlobalConstants.endsWith.ToLower().Equals(condition.ToLower()))
            {
                return type.Parameters.FindAll(x => x.ParameterName.ToLower().EndsWith(searchText));
            }
            else if (GlobalConstants.doesNotEndWith.ToLower().Equals(condition.ToLower()))
            {
                return type.Parameters.FindAll(x => !x.ParameterName.ToLower().EndsWith(searchText));
            }
            // Null is returned for an unrecognised condition and for a failed does not contain.
            return null;
        }

        /// <summary>
        /// Checks if provides element data matches the search params.
        /// </summary>
        /// <param name="searchS"></param>
        /// <param name="fromS"></param>
        /// <param name="isDouble"></param>
        /// <param name="condition"></param>
        /// <returns></returns>
        private bool CompareType(string searchS, string fromS, bool isDouble, string condition)
        {
            // Stays false unless a branch sets it. Any exception thrown in the try, such as from a
            // null string, is caught and also gives false.
            bool IsCondition = false;
            try
            {
                double searchD = 0;
                bool searchIsDouble = false;

                double fromD = 0;

                // For numeric comparisons, both '.' and ',' are replaced with the current
                // culture's decimal separator so either form parses. For example, under a culture
                // using ',', "2.5" becomes "2,5". The search text has ',' replaced only when it
                // has no '.'.
                if (isDouble)
                {
                    if (searchS.Contains('.'))
                    {
                        searchS = searchS.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                    }
                    else if (searchS.Contains(','))
                    {
                        searchS = searchS.Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                    }

                    if (fromS.Contains('.'))
                    {
                        fromS = fromS.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                    }
                    else
                    {
                        fromS = fromS.Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                    }
                }

                

                // searchIsDouble records whether the search text parsed. The ordering conditions
                // require it.
                if (isDouble && double.TryParse(searchS, out searchD))
                {
                    searchIsDouble = true;
                }
                // A failed parse leaves fromD at 0. This step does not change searchIsDouble.
                if (isDouble && double.TryParse(fromS, out fromD))
                {
                    if (searchIsDouble)
                    {
                        searchIsDouble = true;
                    }
                }

                // Text equality here is exact and case-sensitive, unlike contains and the begins
                // and ends conditions, which lowercase both sides. Numbers use
                // DoubleUtilities.IsDoublesEqual.
                if (GlobalConstants.equals.ToLower().Equals(condition.ToLower()))
                {
                    if (!isDouble)
                    {
                        if (fromS == searchS) IsCondition = true;
                    }
                    else if (DoubleUtilities.IsDoublesEqual(fromD, searchD)) IsCondition = true;
                }
                else if (GlobalConstants.doesNotEqual.ToLower().Equals(condition.ToLower()))
                {
                    if (!isDouble && fromS != searchS) IsCondition = true;
                    else if (DoubleUtilities.IsDoublesEqual(fromD, searchD) == false) IsCondition = true;
                }
                else if (GlobalConstants.isGreaterThan.ToLower().Equals(condition.ToLower()))
                {
                    if (isDouble)
                    {
                        if (searchIsDouble && fromD > searchD) IsCondition = true;
                    }
                }
                else if (GlobalConstants.isGreaterThanOrEqualsTo.ToLower().Equals(condition.ToLower()))
                {
                    if (isDouble)
                    {
                        if (searchIsDouble && DoubleUtilities.IsMoreOrEqual(fromD, searchD)) IsCondition = true;
                    }
                }
                else if (GlobalConstants.isLessThan.ToLower().Equals(condition.ToLower()))
                {
                    if (isDouble)
                    {
                        if (searchIsDouble && fromD < searchD) IsCondition = true;
                    }
                }
                else if (GlobalConstants.isLessThanOrEqualsTo.ToLower().Equals(condition.ToLower()))
                {
                    if (isDouble)
                    {
                        if (searchIsDouble && DoubleUtilities.IsLessOrEqual(fromD, searchD)) IsCondition = true;
                    }
                }
                else if (GlobalConstants.contains.ToLower().Equals(condition.ToLower()))
                {
                    // For numbers, contains, begins with and ends with all reduce to the same
                    // IsDoublesEqual test as equals.
                    if (!isDouble)
                    {
                        if (fromS.ToLower().Contains(searchS.ToLower()) || fromS.ToLower() == searchS.ToLower()) IsCondition = true;
                    }
                    else if (DoubleUtilities.IsDoublesEqual(fromD, searchD)) IsCondition = true;
                }
                else if (GlobalConstants.doesNotContain.ToLower().Equals(condition.ToLower()))
                {
                    // For numbers, the negative text conditions reduce to not IsDoublesEqual, as
                    // does does not equal.
                    if (!isDouble && fromS.ToLower() != searchS.ToLower() && !fromS.ToLower().Contains(searchS.ToLower())) IsCondition = true;
                    else if (DoubleUtilities.IsDoublesEqual(fromD, searchD) == false) IsCondition = true;
                }
                else if (GlobalConstants.beginsWith.ToLower().Equals(condition.ToLower()))
                {
                    if (!isDouble)
                    {
                        if (fromS.ToLower().StartsWith(searchS.ToLower())) IsCondition = true;
                    }
                    else if (DoubleUtilities.IsDoublesEqual(fromD, searchD)) IsCondition = true;
                }
                else if (GlobalConstants.doesNotBeginWith.ToLower().Equals(condition.ToLower()))
                {
                    if (!isDouble && !fromS.ToLower().StartsWith(searchS.ToLower())) IsCondition = true;
                    else if (DoubleUtilities.IsDoublesEqual(fromD, searchD) == false) IsCondition = true;
                }
                else if (GlobalConstants.endsWith.ToLower().Equals(condition.ToLower()))
                {
                    if (!isDouble)
                    {
                        if (fromS.ToLower().EndsWith(searchS.ToLower())) IsCondition = true;
                    }
                    else if (DoubleUtilities.IsDoublesEqual(fromD, searchD)) IsCondition = true;
                }
                else if (GlobalConstants.doesNotEndWith.ToLower().Equals(condition.ToLower()))
                {
                    if (!isDouble && !fromS.ToLower().EndsWith(searchS.ToLower())) IsCondition = true;
                    else if (DoubleUtilities.IsDoublesEqual(fromD, searchD) == false) IsCondition = true;
                }
            }
            catch { }
            return IsCondition;
        }
    }
}
