/*
 * Fills and reorders WinForms ListView and AcListView controls with family entries, and keeps
 * their icons in step with the view mode. PopulateListView builds the entries from a list of
 * oFamily objects sorted by name. Its ImageList overload first loads each family's thumbnail into
 * the image list, keyed by family name for local files or by WEBID for web images, then creates
 * items whose image keys point at those entries. SortListViewByPrice maps the items already shown
 * back to families and rebuilds them in price order with the same keys, so it relies on the image
 * list being filled beforehand. ChangeListViewType swaps items between their thumbnail key and
 * image 0 as the view changes, holding the keys in a static weak table that every call shares.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using System.Windows.Forms;
using RalveDex.Utilities;
using RalveDex.Revit.AcListView;

namespace RalveDex.Revit.SmartBrowser
{
    public class ImageManager
    {
        /// <summary>
        /// Items are held weakly as keys, so an entry lasts only as long as its ListViewItem and
        /// needs no cleanup when items are cleared or replaced.
        /// </summary>
        private static readonly ConditionalWeakTable<ListViewItem, String> largeIconKeys = new ConditionalWeakTable<ListViewItem, String>();

        private static void RememberImageKey(ListViewItem lvItem)
        {
            // Only a non-empty key is stored. Once ImageIndex has cleared the key, a later switch
            // between list and details leaves the key recorded earlier in place instead of
            // overwriting it with nothing.
            if (!String.IsNullOrEmpty(lvItem.ImageKey))
            {
                // ConditionalWeakTable.Add throws when the item already has an entry, so the old
                // one is removed first and the latest key wins.
                largeIconKeys.Remove(lvItem);
                largeIconKeys.Add(lvItem, lvItem.ImageKey);
            }
        }

        /// <summary>
        /// Only large icons use per-family thumbnails, keyed by the item's original image key, or
        /// by the item text when none was recorded. List and detail
        /// views show image 0 for every item. In WinForms setting ImageIndex clears ImageKey, so
        /// the key is set again on each switch back to large icons.
        /// </summary>
        public static void ChangeListViewType(ref ListView listViewFiles)
        {
            foreach (ListViewItem lvItem in listViewFiles.Items)
            {
                // A failure on one item is swallowed and the loop moves on to the next.
                try
                {
                    switch (listViewFiles.View)
                    {
                        case View.LargeIcon:
                            String storedKey;
                            // A key that is still set, as on a first switch to large icons, is
                            // left as it is.
                            if (String.IsNullOrEmpty(lvItem.ImageKey))
                            {
                                lvItem.ImageKey = largeIconKeys.TryGetValue(lvItem, out storedKey) ? storedKey : lvItem.Text;
                            }
                            break;
                        case View.List:
                            RememberImageKey(lvItem);
                            lvItem.ImageIndex = 0;
                            break;
                        case View.Details:
                            RememberImageKey(lvItem);
                            lvItem.ImageIndex = 0;
                            break;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Adds one image file as both an image list entry and a list item, keyed by its file name;
        /// for example, C:\Fam\Door.png gives the key Door.png. Missing files and names already in
        /// imagePaths are skipped, so two files with the same name in different folders give one
        /// entry. The image goes in before the item so the item's key resolves, and a file that
        /// fails to load adds nothing.
        /// </summary>
        public static void AddNewItem(ref ImageList imageListRevitIcons, ref ListView listViewFiles, ref Dictionary<String, String> imagePaths, String imagePath)
        {
            if (!String.IsNullOrEmpty(imagePath) && System.IO.File.Exists(imagePath))
            {
                try
                {
                    String a = imagePath.Split('\\').Last();
                    if (!imagePaths.ContainsKey(a))
                    {
                        imageListRevitIcons.Images.Add(a, Image.FromFile(imagePath));
                        listViewFiles.Items.Add(new ListViewItem(a, a));
                        imagePaths.Add(a, imagePath);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// SORT FUNCTION
        /// </summary>
        public static void SortListViewByPrice(ref AcListView.AcListView listViewFiles, List<oFamily> FoundFamilies, List<oFamily> currentFamilies, bool lowest = true)
        {
            // Each shown item is matched to a family by its text and FileName. The search uses
            // FoundFamilies when that list has entries and currentFamilies otherwise. Items with
            // no match are dropped from the result, and any exception ends the method silently.
            try
            {
                List<oFamily> newFamilies = new List<oFamily>();
                foreach (AcListViewItem lvItem in listViewFiles.Items)
                {
                    oFamily fm = null;
                    if ((FoundFamilies == null) || ((FoundFamilies != null) && (FoundFamilies.Count == 0)))
                    {
                        fm = Families.GetSelectedFamily(lvItem.Text.ToString(), lvItem.FileName, currentFamilies);
                    }
                    else
                    {
                        fm = Families.GetSelectedFamily(lvItem.Text.ToString(), lvItem.FileName, FoundFamilies);
                    }
                    if (fm != null)
                    {
                        newFamilies.Add(fm);
                    }
                }
                // When no item matches any family, the list is left as it was rather than emptied.
                if (newFamilies != null && newFamilies.Count > 0)
                {
                    listViewFiles.Items.Clear();
                    listViewFiles.SuspendLayout();
                    if (lowest)
                    {
                        // Equal prices fall back to name order. For prices 5, 0 and 5 on B, A and
                        // C, ascending gives A, B, C and descending gives B, C, A.
                        newFamilies = newFamilies.OrderBy(k => k.oPrice).ThenBy(k => k.oFamilyName).ToList();
                    }
                    else
                    {
                        newFamilies = newFamilies.OrderByDescending(k => k.oPrice).ThenBy(k => k.oFamilyName).ToList();
                    }

                    // Adding Items
                    foreach (oFamily fm in newFamilies)
                    {
                        if (fm.fromWeb)
                        {
                            try
                            {
                                String price = "0";
                                // Prices below 0.001 show as Free, others as the number followed
                                // by $, so 12.5 becomes 12.5$. ToString follows the current
                                // culture, so the decimal mark can vary.
                                if (fm.oPrice < 0.001)
                                {
                                    price = "Free";
                                }
                                else
                                {
                                    price = fm.oPrice.ToString() + "$";
                                }

                                // The price and the image path are passed as one string joined by
                                // the ++&&&++ separator, and the price also fills its own Price
                                // column.
                                AcListViewItem item = new AcListViewItem(price + "++&&&++" + fm.oPathPng, fm.oFamilyName);
                                item.subItemsTexts.Add("Version", fm.oVersion);
                                item.subItemsTexts.Add("Price", price);
                                item.subItemsTexts.Add("Description", fm.oAdditionalDesc);
                                item.subItemsTexts.Add("Seller", fm.oUserName);
                                item.subItemsTexts.Add("Manufacturer", fm.oManufacturer);
                                listViewFiles.Items.Add(item);
                            }
                            catch { }
                        }
                        else
                        {
                            try
                            {
                                // Local families pass the plain image path and empty Price,
                                // Description, Seller and Manufacturer texts, so every item
                                // carries the same columns.
                                AcListViewItem item = new AcListViewItem(fm.oPathPng, fm.oFamilyName);
                                item.subItemsTexts.Add("Version", fm.oVersion);
                                item.subItemsTexts.Add("Price", "");
                                item.subItemsTexts.Add("Description", "");
                                item.subItemsTexts.Add("Seller", "");
                                item.subItemsTexts.Add("Manufacturer", "");
                                listViewFiles.Items.Add(item);
                            }
                            catch { }
                        }
                    }

                    listViewFiles.ResumeLayout();
                }
            }
            catch { }
        }

        public static void SortListViewByPrice(ref ListView listViewFiles, List<oFamily> FoundFamilies, List<oFamily> currentFamilies, bool lowest = true)
        {
            // Uses the same ordering as the AcListView overload, but matches each item by family
            // name alone. First throws when no family has that name; the outer catch then ends the
            // method before Clear, so the shown items stay as they were.
            try
            {
                List<oFamily> newFamilies = new List<oFamily>();
                foreach (ListViewItem lvItem in listViewFiles.Items)
                {
                    oFamily foundFamily = null;
                    if ((FoundFamilies == null) || ((FoundFamilies != null) && (FoundFamilies.Count == 0)))
                    {
                        foundFamily = currentFamilies.Where(fm => fm.oFamilyName == lvItem.Text.ToString()).First();
                    }
                    else
                    {
                        foundFamily = FoundFamilies.Where(fm => fm.oFamilyName == lvItem.Text.ToString()).First();                       
                    }
                    if (foundFamily != null)
                    {
                        newFamilies.Add(foundFamily);
                    }
                }
                if (newFamilies != null && newFamilies.Count > 0)
                {
                    listViewFiles.Items.Clear();
                    if (lowest)
                    {
                        newFamilies = newFamilies.OrderBy(k => k.oPrice).ThenBy(k => k.oFamilyName).ToList();
                    }
                    else
                    {
                        newFamilies = newFamilies.OrderByDescending(k => k.oPrice).ThenBy(k => k.oFamilyName).ToList();
                    }
                    List<ListViewItem> lstLvItems = new List<ListViewItem>();
                    // Adding Items
                    for(int i = 0; i < newFamilies.Count; i++)
                    {
                        if (!newFamilies[i].oPathPng.Contains("www") && !newFamilies[i].oPathPng.Contains("http://"))
                        {
                            lstLvItems.Add(new ListViewItem(newFamilies[i].oFamilyName, newFamilies[i].oFamilyName));
                        }
                        else
                        {
                            lstLvItems.Add(new ListViewItem(newFamilies[i].oFamilyName, newFamilies[i].WEBID));
                        }                        
                    }
                    listViewFiles.Items.AddRange(lstLvItems.ToArray());
                }
            }
            catch { }
        }
        /// <summary>
        /// DEFAULT FUNCTION
        /// </summary>
        public static void PopulateListView(ref AcListView.AcListView listViewFiles, List<oFamily> listFamily)
        {
            // Refills the AcListView with one item per family in name order, using the same item
            // layout as the AcListView sort.
            listViewFiles.Items.Clear();
            listViewFiles.SuspendLayout();

            // progShown records whether this call opened the progress window, so the call closes
            // only a window it opened and leaves a caller's window showing.
            bool progShown = false;
            if (!Ac.Gui.Forms.Progress.IsShown)
            {
                Ac.Gui.Forms.Progress.Show(Ac.Mui.Localization.GetString("messageBoxCaptionPreparingContent"), true);
                progShown = true;
            }
            try
            {
                // If sorting throws, the list is used in the order it was given.
                listFamily = listFamily.OrderBy(k => k.oFamilyName).ToList();
            }
            catch { }
            foreach (oFamily fm in listFamily)
            {
                if (fm.fromWeb)
                {
                    try
                    {
                        String price = "0";
                        try
                        {
                            // Prices up to and including 0.001 show as Free; if formatting throws,
                            // the price reads Unknown.
                            if (fm.oPrice <= 0.001)
                            {
                                price = "Free";
                            }
                            else
                            {
                                price = fm.oPrice.ToString() + "$";
                            }
                        }
                        catch
                        {
                            price = "Unknown";
                        }
                        AcListViewItem item = new AcListViewItem(price + "++&&&++" + fm.oPathPng, fm.oFamilyName);
                        item.subItemsTexts.Add("Version", fm.oVersion);
                        item.subItemsTexts.Add("Price", price);
                        item.subItemsTexts.Add("Description", fm.oAdditionalDesc);
                        item.subItemsTexts.Add("Seller", fm.oUserName);
                        item.subItemsTexts.Add("Manufacturer", fm.oManufacturer);
                        listViewFiles.Items.Add(item);
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        AcListViewItem item = new AcListViewItem(fm.oPathPng, fm.oFamilyName);
                        item.subItemsTexts.Add("Version", fm.oVersion);
                        item.subItemsTexts.Add("Price", "");
                        item.subItemsTexts.Add("Description", "");
                        item.subItemsTexts.Add("Seller", "");
                        item.subItemsTexts.Add("Manufacturer", "");
                        listViewFiles.Items.Add(item);
                    }
                    catch { }
                }
            }

            if (progShown)
            {
                if (Ac.Gui.Forms.Progress.IsShown)
                {
                    Ac.Gui.Forms.Progress.Hide(true);
                }
            }
            listViewFiles.ResumeLayout();
        }
        public static void PopulateListView(ref ImageList imageListRevitIcons, ref ListView listViewFiles, List<oFamily> listFamily)
        {
            // Works in two passes over the name-sorted families: first an image list entry for
            // each family, then one ListViewItem per family that points at it. BeginUpdate holds
            // off painting until EndUpdate at the end.
            listViewFiles.Items.Clear();
            listViewFiles.BeginUpdate();

            bool progShown = false;
            if (!Ac.Gui.Forms.Progress.IsShown)
            {
                Ac.Gui.Forms.Progress.Show(Ac.Mui.Localization.GetString("messageBoxCaptionPreparingContent"), true);
                progShown = true;
            }
            try
            {
                listFamily = listFamily.OrderBy(k => k.oFamilyName).ToList();
            }
            catch { }
            int lstcount = listFamily.Count;
            if (Ac.Gui.Forms.Progress.IsShown)
            {
                // The bar counts two steps per family, one in the image pass and one in the item
                // pass, so 10 families give a total of 20.
                Ac.Gui.Forms.Progress.ProgressInit(lstcount * 2);
                Ac.Gui.Forms.Progress.ShowCancelButton();
            }

            // Creating Images
            Font drawFont = new Font("Arial", 12, FontStyle.Bold);
            for (int jk = 0; jk < lstcount; jk++)
            {
                // Cancelling stops only the image pass. The item pass below still adds every
                // family, and items whose key was never added show no icon.
                if (Ac.Gui.Forms.Progress.WasTerminatedByUser)
                {
                    Ac.Gui.Forms.Progress.HideCancelButton();
                    break;
                }
                try
                {
                    if (!listFamily[jk].oPathPng.Contains("www") && !listFamily[jk].oPathPng.Contains("http://") && System.IO.File.Exists(listFamily[jk].oPathPng) && !imageListRevitIcons.Images.ContainsKey(listFamily[jk].oFamilyName))
                    {
                        Image imageCandidate = Image.FromFile(listFamily[jk].oPathPng);
                        imageListRevitIcons.Images.Add(listFamily[jk].oFamilyName, imageCandidate);
                        if (Ac.Gui.Forms.Progress.IsShown) { Ac.Gui.Forms.Progress.ProgressNext(); }
                    }
                    else
                    {
                        // Web thumbnails are keyed by WEBID and built once per WEBID. Each is
                        // downloaded, fitted to 128 by 128, and stamped with its price text in
                        // bold 12-point Arial. A failed resize falls back to the blank 128 image,
                        // and a failed download or watermark stores the blank image under the
                        // WEBID so the item still has an icon.
                        if ((listFamily[jk].oPathPng.Contains("www") || listFamily[jk].oPathPng.Contains("http://")) && !imageListRevitIcons.Images.ContainsKey(listFamily[jk].WEBID))
                        {
                            try
                            {
                                Image imageCandidate = ImageUtils.GetImageFromUrl(listFamily[jk].oPathPng);
                                // Resize image to bg
                                try
                                {
                                    imageCandidate = ImageUtils.ResizeImageWithColorFill(128, 128, imageCandidate);
                                }
                                catch
                                { imageCandidate = Properties.Resources._Blank128; }

                                String price = "0";
                                if (listFamily[jk].oPrice <= 0.001)
                                {
                                    price = "Free";
                                }
                                else
                                {
                                    price = listFamily[jk].oPrice.ToString() + "$";
                                }

                                Image img = ImageUtils.AddTextWatermark(ref imageCandidate, price, drawFont, System.Drawing.Color.FromArgb(35, 64, 98), System.Drawing.Color.FromArgb(62, 109, 169));
                                imageListRevitIcons.Images.Add(listFamily[jk].WEBID, img);
                            }
                            catch 
                            {
                                imageListRevitIcons.Images.Add(listFamily[jk].WEBID, Properties.Resources._Blank128);
                            }
                            if (Ac.Gui.Forms.Progress.IsShown) { Ac.Gui.Forms.Progress.ProgressNext(); }
                        }
                        else
                        {
                            // Any other case, such as a local file that is missing, adds the blank
                            // image under the family name when that name has no image yet.
                            if (!imageListRevitIcons.Images.ContainsKey(listFamily[jk].oFamilyName))
                            {
                                Image imageCandidate = Properties.Resources._Blank128;                               
                                imageListRevitIcons.Images.Add(listFamily[jk].oFamilyName, imageCandidate);

                                if (Ac.Gui.Forms.Progress.IsShown) { Ac.Gui.Forms.Progress.ProgressNext(); }
                            }
                        }
                    }
                }
                catch
                {
                    // Any exception in this family's branch, such as a null image path, files the
                    // blank image under the family name.
                    imageListRevitIcons.Images.Add(listFamily[jk].oFamilyName, Properties.Resources._Blank128);

                    if (Ac.Gui.Forms.Progress.IsShown) { Ac.Gui.Forms.Progress.ProgressNext(); }
                }
            }

            // Adding ListViewItems
            List<ListViewItem> lstLvItems = new List<ListViewItem>();
            // Item pass: the image key is chosen by fromWeb, using WEBID for web families and the
            // family name otherwise.
            for(int i = 0; i < lstcount; i++)
            {                
                if (!listFamily[i].fromWeb)
                {
                    ListViewItem lvItem = new ListViewItem(listFamily[i].oFamilyName, listFamily[i].oFamilyName);
                    lvItem.SubItems.Add(listFamily[i].oVersion);
                    // Local items get the version and four blank subitems, so every row has the
                    // same five columns after the name as web items.
                    lvItem.SubItems.Add(" ");
                    lvItem.SubItems.Add(" ");
                    lvItem.SubItems.Add(" ");
                    lvItem.SubItems.Add(" ");
                    lstLvItems.Add(lvItem);
                }
                else
                {
                    ListViewItem lvItem = new ListViewItem(listFamily[i].oFamilyName, listFamily[i].WEBID);
                    String price = "0";
                    if (listFamily[i].oPrice <= 0.001)
                    {
                        price = "Free";
                    }
                    else
                    {
                        price = listFamily[i].oPrice.ToString() + "$";
                    }
                    lvItem.SubItems.Add(listFamily[i].oVersion);
                    lvItem.SubItems.Add(price);
                    lvItem.SubItems.Add(listFamily[i].oAdditionalDesc);
                    lvItem.SubItems.Add(listFamily[i].oUserName);
                    lvItem.SubItems.Add(listFamily[i].oManufacturer);
                    lstLvItems.Add(lvItem);
                }

                if (Ac.Gui.Forms.Progress.IsShown) { Ac.Gui.Forms.Progress.ProgressNext(); }
            }
            listViewFiles.Items.AddRange(lstLvItems.ToArray());

            // EndUpdate pairs with BeginUpdate at the top; without it the control would stop
            // repainting.
            listViewFiles.EndUpdate();
            listViewFiles.Refresh();

            if (progShown)
            {
                if (Ac.Gui.Forms.Progress.IsShown)
                {
                    Ac.Gui.Forms.Progress.Hide(true);
                }
            }
        }
    }
}
