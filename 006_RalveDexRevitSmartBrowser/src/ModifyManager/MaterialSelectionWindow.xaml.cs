/*
 * Lets the user pick one Revit material, either from a supplied list or from the materials of a
 * family file, and exposes the choice through SelectedMat and SelectedMaterialInfo after the
 * dialog closes. The window is its own DataContext, so the property setters raise PropertyChanged
 * for the XAML bindings. Each list source goes through the same filter: the text box's TextChanged
 * refreshes the default collection view, which calls MaterialFilter for each item. A family picked
 * with Browse is opened by this window and kept in _openedDocument while the list shows its
 * materials. That family is closed without saving when another file replaces it or the window
 * closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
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
    /// Interaction logic for MaterialSelectionWindow.xaml
    /// </summary>
    public partial class MaterialSelectionWindow : Window, INotifyPropertyChanged
    {
        #region Private Fileds

        /// <summary>
        /// Document whose Application is used to open browsed family files; set only by the
        /// document constructor.
        /// </summary>
        private Document _doc;
        /// <summary>
        /// Family opened by Browse; this window owns it and closes it without saving.
        /// </summary>
        private Document _openedDocument;
        private string _initialMatName;
        
        #endregion
        
        #region Public Properties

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

        private Material _selectedMat;
        public Material SelectedMat
        {
            get { return _selectedMat; }
            set
            {
                _selectedMat = value;
                // Keeps SelectedMaterialInfo in step with the selected element, and MatIsSelected
                // false whenever the selection is cleared to null.
                _selectedMaterialInfo = MaterialInfo.Create(value);
                MatIsSelected = _selectedMat != null;
                OnPropertyChanged("SelectedMat");
            }
        }

        private MaterialInfo _selectedMaterialInfo; 
        public MaterialInfo SelectedMaterialInfo
        {
            get { return _selectedMaterialInfo; }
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
        
        public MaterialSelectionWindow(List<Material> materials, Material initial)
        {
            SelectedMat = initial;
            InitializeComponent();

            listViewMaterials.ItemsSource = materials;
            // Setting ItemsSource gives the list a new default view, so the filter must be
            // attached to that view after each assignment.
            CollectionViewSource.GetDefaultView(listViewMaterials.ItemsSource).Filter = MaterialFilter;
            this.DataContext = this;
        }
        
        public MaterialSelectionWindow(Document doc, string initialMatName)
        {
            _doc = doc;
            _initialMatName = initialMatName;
            InitializeComponent();
            try
            {
                // Only a saved family document has a file path to show and materials to list. For
                // a project or an unsaved family the list stays empty until the user browses. Any
                // error while reading materials is swallowed so the window still opens.
                if ( doc.IsFamilyDocument && !string.IsNullOrWhiteSpace(doc.PathName) )
                {
                    RFAFilePath = doc.PathName;
                    ExtractMaterialsAndFillListView(doc );
                }
            }
            catch 
            {
            }
            
            this.DataContext = this;
        }

        #endregion

        #region Private Methods

        private void buttonBrowse_Click(object sender, RoutedEventArgs e)
        {
            string filePath = BrowseUtilities.BrowseForFilePath(_rfaFilePath, "RFA|*.rfa");
            // Picking the file already shown, or a path that does not exist, does nothing.
            if ( InputOutputUtilities.FileExists(filePath) && filePath != this.RFAFilePath)
            {
                try
                {
                    // The previously browsed family is closed without saving before the new one
                    // opens, so at most one browsed document stays open.
                    if ( _openedDocument != null )
                    {
                        _openedDocument.Close(false);
                        _openedDocument = null;
                    }
                    var openedDoc = _doc.Application.OpenDocumentFile(filePath);
                    if ( openedDoc != null)
                    {
                        if ( _openedDocument != null)
                        {
                            _openedDocument.Close(false);
                        }
                        _openedDocument = openedDoc;
                        ExtractMaterialsAndFillListView(_openedDocument);
                        this.RFAFilePath = filePath;
                    }
                }
                catch (Exception ex)
                {
                    // Open or read failures are shown in a message box and the dialog stays open.
                    MessageBoxUtilities.ShowMessage1(ex.Message, System.Windows.Forms.MessageBoxIcon.Stop, true, false);
                }
            }
        }

        private void ExtractMaterialsAndFillListView(Document doc)
        {
            // Materials are sorted by name with the alphanumeric comparer, then the default
            // selection is chosen: the material whose name equals _initialMatName exactly
            // (case-sensitive), otherwise the first after sorting. For example, with
            // _initialMatName "Steel" and family materials "Glass" and "Brick", Brick is selected.
            var materials = CollectorUtils.GetMaterials(doc);
            if ( !materials.IsNullOrEmptyIList() )
            {
                materials = materials.OrderBy(x => x.Name, new AlphanumComparatorIvariantCultureInfo<string>()).ToList();
                Material defaultMat = null;
                if ( !string.IsNullOrWhiteSpace(_initialMatName))
                {
                    defaultMat = materials.Find(x => x.Name == _initialMatName);
                }
                if ( defaultMat == null ) // значит _initialMatName не найдено в материалах семейства
                {
                    defaultMat = materials[0];
                }
                this.SelectedMat = defaultMat;
                listViewMaterials.ItemsSource = materials;
                CollectionViewSource.GetDefaultView(listViewMaterials.ItemsSource).Filter = MaterialFilter;
            }
            else
            {
                // With no materials the list is cleared, but SelectedMat keeps its previous value.
                listViewMaterials.ItemsSource = null;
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
            // Empty filter text shows every material; otherwise the match is a case-insensitive
            // substring test, so "ete" keeps "Concrete".
            if ( string.IsNullOrEmpty(textBoxFilter.Text) )
            {
                return true;                    
            }
            return (item as Material).Name.IndexOf(textBoxFilter.Text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Closes only the family this window opened via Browse; the document passed to the
                // constructor is left open. Errors on close are ignored so the window can still
                // close.
                if ( _openedDocument != null)
                {
                    _openedDocument.Close(false);
                }
            }
            catch
            {
            }
        }

        #endregion

    }
}
