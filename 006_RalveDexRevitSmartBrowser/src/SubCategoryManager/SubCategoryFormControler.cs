/*
 * Describes the filter used by the sub-category browser and loads the user's saved choice of
 * fields. GetFilter builds a new ElementFilter with six fields, each pairing a column-name
 * constant with a localization code, and names its serialization file. It then tries to read the
 * saved selection. If none can be read, it creates a default selection holding only the
 * category-name field and saves it. Exceptions are swallowed: a failure before the filter is
 * assigned leaves both outputs null.
 */
using RalveDex.Revit.Extentions;
using RalveDex.Revit.Extentions.Common.Controls;
using RalveDex.Revit.Extentions.Common.Controls.DataSerializations;
using System.Collections.Generic;

namespace RalveDex.Revit.SmartBrowser.SubCategoryManager
{
    class SubCategoryFormControler : BidBrowserControler
    {
        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            // The out parameters are set first so they hold null if building the filter throws.
            filter = null;
            filterSelected = null;
            try
            {
                ElementFilter tmpFilter = new ElementFilter();

                tmpFilter.Fields = new List<Field>();
                tmpFilter.Groups = new List<Group>();
                // Name under which the selection is stored and read back.
                tmpFilter.SerializationName = "_SubCategoryConfigurationData.xml";

                Field fld = new Field();
                // The field names are the same constants that SubCategoryData looks for in the
                // file header, and mlCode is the localization key for the caption.
                fld.Name = GlobalConstants.txtCategoryName;
                fld.mlCode = "globalCaptionCategoryName";
                tmpFilter.Fields.Add(fld);

                fld = new Field();
                fld.Name = GlobalConstants.txtSubCategoryName;
                fld.mlCode = "globalCaptionSubCategoryName";
                tmpFilter.Fields.Add(fld);

                fld = new Field();
                fld.Name = GlobalConstants.txtLineWeight;
                fld.mlCode = "globalCaptionLineWeight";
                tmpFilter.Fields.Add(fld);

                fld = new Field();
                fld.Name = GlobalConstants.txtLineWeightForCut;
                fld.mlCode = "globalCaptionLineWeightForCut";
                tmpFilter.Fields.Add(fld);

                fld = new Field();
                fld.Name = GlobalConstants.txtLineColor;
                fld.mlCode = "globalCaptionLineColor";
                tmpFilter.Fields.Add(fld);

                fld = new Field();
                fld.Name = GlobalConstants.txtMaterial;
                fld.mlCode = "globalCaptionMaterial";
                tmpFilter.Fields.Add(fld);


                // The filter is assigned before the saved selection is read, so it is still
                // returned if later steps fail.
                filter = tmpFilter;
                try
                {
                    // An unreadable saved selection is treated the same as having none.
                    filterSelected = filter.DeserializeSelected();
                }
                catch
                {
                    filterSelected = null;
                }

                if (filterSelected == null)
                {
                    // The default selection shows only the category name and is saved, so the next
                    // call finds it.
                    filterSelected = new ElementFilterSelected();
                    filterSelected.Fields = new List<string>();
                    filterSelected.Groups = new List<string>();
                    filterSelected.Fields.Add(GlobalConstants.txtCategoryName);
                    filter.SerializeSelected(filterSelected);
                }


            }
            catch 
            {
                  
            }
        }
        }
}
