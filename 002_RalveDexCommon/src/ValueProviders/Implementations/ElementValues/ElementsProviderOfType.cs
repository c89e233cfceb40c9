/*
 * Supplies a list of elements from a Revit document for a type fixed at construction, by passing
 * both to CollectorUtils.GetElementsOfCategoryClass.
 */
using Autodesk.Revit.DB;

using System;
using System.Collections.Generic;

using RalveDex.Common.ValueProviders.Interfaces;
using RalveDex.ElementUtils;



namespace RalveDex.Common.ValueProviders.Implementations.ElementValues
{
    public class ElementsProviderOfType : IValueProvider<Document, List<Element>>
    {
       

        Type _type;

        public ElementsProviderOfType(Type type)
        {
            _type = type;
        }

        /// <summary>
        /// The document arrives with each call and is not stored, so one provider instance can
        /// serve several documents.
        /// </summary>
        public List<Element> Provide(Document doc)=> CollectorUtils.GetElementsOfCategoryClass(doc, _type);
       
    }
}
