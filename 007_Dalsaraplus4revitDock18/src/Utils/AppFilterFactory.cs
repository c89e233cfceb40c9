/*
 * Builds the fixed list of app group filters for the dock once and hands the same array to every
 * caller. GetFilters creates it on the first call through InitializeFilters. InitializeFilters
 * picks one of two orders from DefaultFilterOrder, then passes the array to InitializeImagePaths
 * to fill in image and logo URIs. Both orders hold the same 17 filters and differ only in where
 * the App_Group_8 entry sits. Because the result is cached, DefaultFilterOrder and the vendor
 * value must be settled before the first GetFilters call; later changes do not rebuild the list.
 */
using Selnotia.Dock.Api.Model.Apps;
using Dalsara.plus4revitDock18.Models.Filters;
using Dalsara.plus4revitDock18.Views.Themes;

namespace Dalsara.plus4revitDock18.Utils
{
    public class AppFilterFactory
    {
        /// <summary>
        /// Read only while the array is first built. default(AppGroup) is whichever enum member has
        /// the value zero, so unless that member is App_Group_8 the switch takes the default
        /// branch.
        /// </summary>
        public static AppGroup DefaultFilterOrder = default(AppGroup);
        /// <summary>
        /// Cache of the built array; null until the first GetFilters call fills it.
        /// </summary>
        private static AppFilter[] _filters = null;
        /// <summary>
        /// Returns the cached instance itself, not a copy, so changes a caller makes to the array
        /// or its AppFilter objects are seen by every later caller.
        /// </summary>
        public static AppFilter[] GetFilters()
        {
            if (_filters == null)
            {
                _filters = InitializeFilters();
            }
            return _filters;
        }
        private static AppFilter[] InitializeFilters()
        {
            AppFilter[] appFilters = null;
            // Only App_Group_8 is matched explicitly; every other value falls to the default
            // order.
            switch (DefaultFilterOrder)
            {
                case AppGroup.App_Group_8:
                    // Puts the App_Group_8 filter first, followed by the other sixteen in the same
                    // order as the default branch.
                    appFilters = new AppFilter[]
                    {
                        new AppFilter
                        {
                            // ID is not the group's number: here ID 18 maps to App_Group_8, and ID
                            // 8 maps to App_Group_9. IDs 11 and 15 are not used. The \n in each
                            // Name splits the label over two lines.
                            ID = 18,Name = "EXCEL2R", Group=AppGroup.App_Group_8
                        },
                        new AppFilter
                        {
                            ID = 0,Name = "T4R\nADD-ONS", Group=AppGroup.App_Group_0
                        },
                        new AppFilter
                        {
                            ID = 1,Name = "PRECAST\nCONCRETE", Group=AppGroup.App_Group_1
                        },
                        new AppFilter
                        {
                            ID = 2,Name = "SMART\nBROWSER", Group=AppGroup.App_Group_2,
                        },
                        new AppFilter
                        {
                            ID = 3,Name = "MEP\nHANGERS", Group=AppGroup.App_Group_3
                        },
                        new AppFilter
                        {
                            ID = 4,Name = "CUT\nOPENING", Group=AppGroup.App_Group_4
                        },
                        new AppFilter
                        {
                            ID = 5,Name = "FIRE\nSPRINKLER", Group=AppGroup.App_Group_5
                        },
                        new AppFilter
                        {
                            ID = 6,Name = "WOOD\nFRAMING", Group=AppGroup.App_Group_6
                        },
                        new AppFilter
                        {
                            ID = 7,Name = "METAL\nFRAMING", Group=AppGroup.App_Group_7
                        },
                        new AppFilter
                        {
                            ID = 8,Name = "WF\nWALL", Group=AppGroup.App_Group_9
                        },
                        new AppFilter
                        {
                            ID = 9,Name = "WF\nFLOOR", Group=AppGroup.App_Group_10
                        },
                        new AppFilter
                        {
                            ID = 10,Name = "WF\nROOF", Group=AppGroup.App_Group_11
                        },
                        new AppFilter
                        {
                            ID = 12,Name = "MF\nWALL", Group=AppGroup.App_Group_13
                        },
                        new AppFilter
                        {
                            ID = 13,Name = "MF\nFLOOR", Group=AppGroup.App_Group_14
                        },
                        new AppFilter
                        {
                            ID = 14,Name = "MF\nROOF", Group=AppGroup.App_Group_15
                        },
                        new AppFilter
                        {
                            ID = 16,Name = "SMART\nCONNECTIONS", Group=AppGroup.App_Group_16
                        },
                        new AppFilter
                        {
                            ID = 17,Name = "SMART\nASSEMBLIES", Group=AppGroup.App_Group_17
                        }
                    };
                    break;
                default:
                    // The default order lists the filters by ascending ID (0 to 10, 12 to 14, 16
                    // to 18), which puts the App_Group_8 entry with ID 18 last.
                    appFilters = new AppFilter[]
                    {
                        new AppFilter
                        {
                            ID = 0,Name = "T4R\nADD-ONS", Group=AppGroup.App_Group_0
                        },
                        new AppFilter
                        {
                            ID = 1,Name = "PRECAST\nCONCRETE", Group=AppGroup.App_Group_1
                        },
                        new AppFilter
                        {
                            ID = 2,Name = "SMART\nBROWSER", Group=AppGroup.App_Group_2,
                        },
                        new AppFilter
                        {
                            ID = 3,Name = "MEP\nHANGERS", Group=AppGroup.App_Group_3
                        },
                        new AppFilter
                        {
                            ID = 4,Name = "CUT\nOPENING", Group=AppGroup.App_Group_4
                        },
                        new AppFilter
                        {
                            ID = 5,Name = "FIRE\nSPRINKLER", Group=AppGroup.App_Group_5
                        },
                        new AppFilter
                        {
                            ID = 6,Name = "WOOD\nFRAMING", Group=AppGroup.App_Group_6
                        },
                        new AppFilter
                        {
                            ID = 7,Name = "METAL\nFRAMING", Group=AppGroup.App_Group_7
                        },
                        new AppFilter
                        {
                            ID = 8,Name = "WF\nWALL", Group=AppGroup.App_Group_9
                        },
                        new AppFilter
                        {
                            ID = 9,Name = "WF\nFLOOR", Group=AppGroup.App_Group_10
                        },
                        new AppFilter
                        {
                            ID = 10,Name = "WF\nROOF", Group=AppGroup.App_Group_11
                        },
                        new AppFilter
                        {
                            ID = 12,Name = "MF\nWALL", Group=AppGroup.App_Group_13
                        },
                        new AppFilter
                        {
                            ID = 13,Name = "MF\nFLOOR", Group=AppGroup.App_Group_14
                        },
                        new AppFilter
                        {
                            ID = 14,Name = "MF\nROOF", Group=AppGroup.App_Group_15
                        },
                        new AppFilter
                        {
                            ID = 16,Name = "SMART\nCONNECTIONS", Group=AppGroup.App_Group_16
                        },
                        new AppFilter
                        {
                            ID = 17,Name = "SMART\nASSEMBLIES", Group=AppGroup.App_Group_17
                        },
                        new AppFilter
                        {
                            ID = 18,Name = "EXCEL2R", Group=AppGroup.App_Group_8
                        }
                    };
                    break;
            }
            // Image paths depend only on each filter's Group, so they are filled after either
            // order is chosen. The array is never null here because both switch branches assign
            // it.
            InitializeImagePaths(appFilters);
            return appFilters;
        }

        /// <summary>
        /// Derives each filter's three image URIs from its Group's enum name, so every file is
        /// looked up under that exact name. For App_Group_3 the selected image is
        /// .../Group/App_Group_3_Color_48x48.png and the unselected one is
        /// .../Group/App_Group_3_White_48x48.png. The logo is
        /// .../Group/Logos/App_Group_3Logo_White.png, with no underscore before Logo.
        /// </summary>
        private static void InitializeImagePaths(AppFilter[] appFilters)
        {
            foreach (var filter in appFilters)
            {
                filter.SelectedImage = @"pack://application:,,,/Dalsara.plus4revitDock18;component/Content/Images/Group/" + filter.Group.ToString() + "_Color_48x48.png";
                filter.NotSelectedImage = @"pack://application:,,,/Dalsara.plus4revitDock18;component/Content/Images/Group/" + filter.Group.ToString() + "_White_48x48.png";
                filter.Logo = @"pack://application:,,,/Dalsara.plus4revitDock18;component/Content/Images/Group/Logos/" + filter.Group.ToString() + "Logo_White.png";
                // The comparison with one fixed vendor string runs for every filter but changes
                // only App_Group_0. It comes after the generic logo assignment, so its logo
                // replaces the one set just above.
                if (ThemeManager.GetVendorValue() == "DALSARA")
                {
                    if (filter.Group == AppGroup.App_Group_0)
                    {
                        // Only the label and logo change; the selected and unselected image URIs
                        // stay the group-based ones.
                        filter.Name = "P4R\nADD-ONS";
                        filter.Logo = @"pack://application:,,,/Dalsara.plus4revitDock18;component/Content/Images/Group/Logos/P4RAddOnsLogo_White.png";
                    }
                }
            }
        }
    }
}
