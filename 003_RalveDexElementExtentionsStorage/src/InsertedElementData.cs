/*
 * Holds a list of pairs that link a Revit element to an element inserted for it, and removes a
 * pair by matching the inserted element's UniqueId.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace RalveDex.ElementExtentions.StorageClasses
{
    public class InsertedElementData
    {
        public List<InsertedElementDataItem> Items;
        public InsertedElementData()
        {
            Items = new List<InsertedElementDataItem>();
        }

        /// <summary>
        /// Builds the pair and adds it through the overload below, so the null-list check applies
        /// to it too.
        /// </summary>
        public InsertedElementDataItem AddItem(Element RelatedElement, Element InsertedElement)
        {
            InsertedElementDataItem item = new InsertedElementDataItem();
            item.RelatedElement = RelatedElement;
            item.InsertedElement = InsertedElement;

            this.AddItem(item);
            return item; 
        }
        public void AddItem(InsertedElementDataItem item)
        {
            // Items is a public field, so callers can set it to null, and the list is rebuilt here
            // before adding.
            if (Items == null)
            {
                Items = new List<InsertedElementDataItem>();
            }
            Items.Add(item);
        }

        public void Delete(Element Inserted)
        {
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    // Only the first matching pair is removed.
                    if (item.InsertedElement.UniqueId == Inserted.UniqueId)
                    {
                        Items.Remove(item);
                        // Returning at once stops the foreach from going on over the list it just
                        // changed.
                        return;
                    }
                }
            }
        }

    }


}
