/*
 * Lets the user pick a material from the union of materials found in several family files, plus
 * any families added later with Browse. The constructor walks the given paths under a progress
 * display and gets a document for each one through DocumentUtils.FindOrOpenDocument. Each
 * document's materials are added into _materials by name, and the document is closed only if it
 * was newly opened. After the loop, and after each browse, AssignMaterialsForListView rebinds the
 * list to the current _materials and picks a default selection if none exists. The list holds
 * MaterialInfo objects built from each document's materials before it is closed, and the filter
 * text box refreshes the default view, which calls MaterialFilter for each item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Autodesk.Revit.DB;

using RalveDex.Utilities;
using RalveDex.Utilities.Comparers;
using RalveDex.ElementUtils;
using RalveDex.Revit.Extentions.Utilities;
using RalveDex.Revit.SmartBrowser.XMLDataClases;

namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>
    /// Interaction logic for MaterialSelectionWindowByFamilies.xaml
    /// </summary>
    public partial class MaterialSelectionWindowByFamilies : Window, INotifyPropertyChanged
    {
        #region Private Fileds

        private Document _doc;
        private string _initialMatName;
        
        #endregion
        
        #region Public Properties

        /// <summary>
        /// Accumulates across every family read, including browsed ones. It is replaced by a new
        /// sorted list after each read, so the list view must be rebound afterwards.
        /// </summary>
        private List<MaterialInfo> _materials = new List<MaterialInfo>();
        
        private string _rfaFilePath = string.Empty;
        public string RFAFilePath
        {
            get { return _rfaFilePath; }
            set
            {
                _rfaFilePath = value;
                OnPropertyChanged("RFAFilePath");
            }

        }

        private MaterialInfo _selectedMat;
        public MaterialInfo SelectedMat
        {
            get { return _selectedMat; }
            set
            {
                _selectedMat = value;
                MatIsSelected = _selectedMat != null;
                OnPropertyChanged("SelectedMat");
            }
        }

        public bool _matIsSelected;
        public bool MatIsSelected {get { return _matIsSelected; }
                                   set { _matIsSelected = value; OnPropertyChanged("MatIsSelected"); }}

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #endregion
        
        #region Public Constructors
        
        public MaterialSelectionWindowByFamilies(Document doc, List<string> familyPaths, string initialMatName)
        {
            _doc = doc;
            _initialMatName = initialMatName;
            InitializeComponent();

            ExtractMaterialsFromInitialFamilies(familyPaths);

            this.DataContext = this;
        }

        #endregion

        #region Private Methods

        private void ExtractMaterialsFromInitialFamilies(List<string> familyPaths)
        {
            // A null or empty path list leaves the window empty and shows no progress.
            if ( !CollectionUtils.IsNullOrEmptyIList(familyPaths) )
            {
                try
                {
                    ProgressUtilities.Show(Ac.Mui.Localization.GetString("labelCollectingMaterials"), true);
                    // The counter spans all paths; the status shows the position as, say, "2/5"
                    // while reading the second of five files.
                    ProgressUtilities.InitCounter(familyPaths.Count, false);
                    int index = 1;
                    foreach ( var path in familyPaths)
                    {
                        ProgressUtilities.SetStatus(string.Format("{0}/{1}", index, familyPaths.Count));
                        ProgressUtilities.SetComment(string.Format(Ac.Mui.Localization.GetString("messageCollectingMaterialsFromFamily"), path), false);
                        
                        bool newlyOpened;
                        // newlyOpened tells whether this call opened the file; only such documents
                        // are closed afterwards, so families that were already open stay open.
                        var doc = DocumentUtils.FindOrOpenDocument(path, _doc.Application, out newlyOpened);
                        if ( doc != null )
                        {
                            ExtractMaterialsAndCloseDocument(doc, newlyOpened);
                        }
                        index++;
                        ProgressUtilities.IncrementProgressCounter(false);
                    }
                    AssignMaterialsForListView();
                }
                catch
                {
                }
                finally
                {
                    // Runs even when an exception from the loop was swallowed; such an exception
                    // also skips the remaining files and the binding of the list.
                    ProgressUtilities.Hide();
                }
            }
        }

        private void AssignMaterialsForListView()
        {
            if ( !_materials.IsNullOrEmptyIList() )
            {
                // An existing selection is kept, so browsing more families does not change the
                // chosen material. A default is picked only when nothing is selected: the first
                // MaterialInfo whose Name equals _initialMatName exactly, otherwise the first in
                // sorted order. For example, with no match among "Brick" and "Glass", Brick is
                // chosen.
                if ( SelectedMat == null )
                {
                    if ( !string.IsNullOrWhiteSpace(_initialMatName))
                    {
                        SelectedMat = _materials.Find(x => x.Name == _initialMatName);
                    }
                    if ( SelectedMat == null )
                    {
                        SelectedMat = _materials[0];
                    }
                }
                // _materials may be a new list object after each read, so ItemsSource is
                // reassigned and the filter is attached to the new default view.
                listViewMaterials.ItemsSource = _materials;
                CollectionViewSource.GetDefaultView(listViewMaterials.ItemsSource).Filter = MaterialFilter;
            }
        }

        private void buttonBrowse_Click(object sender, RoutedEventArgs e)
        {
            string filePath = BrowseUtilities.BrowseForFilePath(_rfaFilePath, "RFA|*.rfa");
            // A path that does not exist, or one equal to the current RFAFilePath, is ignored.
            if ( InputOutputUtilities.FileExists(filePath) && filePath != this.RFAFilePath)
            {
                try
                {
                    bool newlyOpened;
                    var doc = DocumentUtils.FindOrOpenDocument(filePath, _doc.Application, out newlyOpened);
                    if ( doc != null)
                    {
                        // Browsed materials are merged into the existing list rather than
                        // replacing it, and names already present are skipped.
                        ExtractMaterialsAndCloseDocument(doc, newlyOpened);
                        AssignMaterialsForListView();
                        this.RFAFilePath = filePath;
                    }
                }
                catch (Exception ex)
                {
                    // Errors from finding or opening the file are shown in a message box and the
                    // dialog stays open.
                    MessageBoxUtilities.ShowMessage1(ex.Message, System.Windows.Forms.MessageBoxIcon.Stop, true, false);
                }
            }
        }

        /// <summary>
        /// Adds the document's materials whose names are not yet present. The first material seen
        /// under a name wins, and later ones with that name are skipped. The document is closed
        /// without saving only when closeDocument is true.
        /// </summary>
        private void ExtractMaterialsAndCloseDocument(Document doc, bool closeDocument=true)
        {
            // Failures while reading are swallowed, so one unreadable family does not stop the
            // constructor's loop over paths.
            try
            {
                var materials = CollectorUtils.GetMaterials(doc);
                if ( !materials.IsNullOrEmptyIList() )
                {
                    foreach ( var m in materials)
                    {
                        // Names compare case-sensitively, so "Glass" and "glass" are both kept; a
                        // null result from MaterialInfo.Create is skipped.
                        if ( !_materials.Any(x => x.Name == m.Name) )
                        {
                            var matInfo = MaterialInfo.Create(m);
                            if ( matInfo != null )
                            {
                                _materials.Add(matInfo);
                            }
                        }
                    }
                    if ( !_materials.IsNullOrEmptyIList() )
                    {
                        // Sorting the whole list after each document keeps it ordered by name with
                        // the alphanumeric comparer, even though materials arrive file by file.
                        _materials = _materials.OrderBy(x => x.Name, new AlphanumComparatorIvariantCultureInfo<string>()).ToList();
                    }
                }
                if ( closeDocument)
                {
                    doc.Close(false);
                }

            }
            catch 
            {
            }
        }
        #endregion

        #region Event Handlers

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void textBoxFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            if ( listViewMaterials.ItemsSource != null )
            {
                CollectionViewSource.GetDefaultView(listViewMaterials.ItemsSource).Refresh();
            }
        }

        private bool MaterialFilter(object item)
        {
            // Empty filter text shows all items; otherwise a case-insensitive substring test on
            // Name, so "con" keeps "Concrete".
            if ( string.IsNullOrEmpty(textBoxFilter.Text) )
            {
                return true;                    
            }
            return (item as MaterialInfo).Name.IndexOf(textBoxFilter.Text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }

        #endregion
    }
}
