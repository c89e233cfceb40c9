/*
 * Dialog window that shows a license list model and can export the list to PDF. The export button
 * is enabled only when the grid has rows, which is checked on load and on first activation. Export
 * builds a fresh LicenseListGrid on the same data context, sizes its columns to content and hides
 * the last one. It then lays the grid under a bold title on one FixedPage scaled to fit and passes
 * the document to PdfExporter. OnSourceInitialized clears the system-menu style bit on the native
 * window, which hides the title-bar buttons.
 */
using Dalsara.plus4revitDock18.Models.Activation;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using Ac.Mui;
using Localization = Ac.Mui.Localization;
using Dalsara.plus4revitDock18.Utils;
using System.Xml;
using Sp.Agent;
using System.IO;
using System.Linq;

namespace Dalsara.plus4revitDock18.Views.Activation
{
    public partial class LicenseListPage : Window
    {
        /// <summary>
        /// Lets the Activated handler set the export button only the first time the window is
        /// activated.
        /// </summary>
        bool loaded = false;
        public LicenseListPage(LicenseListModel licenseListModel)
        {
            InitializeComponent();
            DataContext = licenseListModel;
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            try
            {
                this.buttonExportPDF.IsEnabled = LicenseListControl.licensesGrid.Items.Count > 0;
            }
            catch { }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            try {
            if (!loaded)
            {
                this.buttonExportPDF.IsEnabled = LicenseListControl.licensesGrid.Items.Count > 0;
                loaded = true;
            }
            }
            catch { }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

#region The following functions are for the transformation of the grid in the pdf format

        private void ButtonExportPDF_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // A separate grid is built so that resizing and hiding columns does not touch the
                // visible one; it shares the data context and so shows the same rows.
                var modifiedElement = new LicenseListGrid();
                modifiedElement.DataContext = this.DataContext;
                if (LicenseListControl.licensesGrid.Items.Count == 0)
                {
                    MessageBoxUtils.ShowInfoMessage(Localization.GetString("messageNothingToExport",
                                                               "Nothing to export."));
                    return;
                }
                for (int i = 0; i < modifiedElement.licensesGrid.Columns.Count; i++)
                {
                    // Auto width sizes each column to its content before measuring, and the last
                    // column is hidden in the exported copy.
                    modifiedElement.licensesGrid.Columns[i].Width = new DataGridLength(
                     0, DataGridLengthUnitType.Auto);
                    if (i == modifiedElement.licensesGrid.Columns.Count - 1) {
                        modifiedElement.licensesGrid.Columns[i].Visibility = Visibility.Hidden;
                    }
                }
                modifiedElement.UpdateLayout();

                var doc = ReturnFixedDoc(modifiedElement);
                PdfExporter.ExportToPDF(doc, "TOOLS4BIM_LicenseInfo");
            }
            catch { }
        }

        /// <summary>
        /// Clones an element by writing it to a XAML string and parsing it back; the cast throws if
        /// the parsed object is not a T.
        /// </summary>
        public static T CloneXamlElement<T>(object xamlElement)
        {
            string savedObject = System.Windows.Markup.XamlWriter.Save(xamlElement);
            StringReader stringReader = new StringReader(savedObject);
            XmlReader xmlReader = XmlReader.Create(stringReader);
            return (T)System.Windows.Markup.XamlReader.Load(xmlReader);
        }

        public System.Windows.Documents.FixedDocument ReturnFixedDoc(FrameworkElement elementToExport)
        {
            var fixedDoc = new System.Windows.Documents.FixedDocument();
            try
            {
                var pageContent = new System.Windows.Documents.PageContent();
                var fixedPage = new System.Windows.Documents.FixedPage();

                fixedPage.Margin = new Thickness(48, 0, 48, 0);

                // Measuring with unbounded space yields the grid's natural size, which the scale
                // below is computed from.
                elementToExport.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                elementToExport.UpdateLayout();

                // Despite its name, this is the total width: the grid's desired width plus the
                // 48-unit left and right margins.
                var elementToExportHeigth = elementToExport.DesiredSize.Width + fixedPage.Margin.Left + fixedPage.Margin.Right;

                // The smaller of the width and height ratios keeps the whole grid on the page.
                // Example: a page 800 wide and a grid 1004 wide give 800/(1004+96) ≈ 0.73, unless
                // the height ratio is lower.
                var scale = Math.Min(fixedDoc.DocumentPaginator.PageSize.Width / elementToExportHeigth,
                            fixedDoc.DocumentPaginator.PageSize.Height / elementToExport.DesiredSize.Height);

                fixedPage.LayoutTransform = new System.Windows.Media.ScaleTransform(scale, scale);

                var _licenseGrid = elementToExport;

                var titleLabel = new Label();
                titleLabel.Content = this.Title;
                titleLabel.HorizontalContentAlignment = HorizontalAlignment.Center;
                titleLabel.HorizontalAlignment = HorizontalAlignment.Center;
                titleLabel.FontWeight = FontWeights.Bold;
                titleLabel.FontSize = 20;
                titleLabel.Margin = new Thickness(0, 50, 0, 20);
                titleLabel.UpdateLayout();

                var parentStackPanel = new StackPanel();
                parentStackPanel.Children.Add(titleLabel);
                // The grid becomes a child of this panel, which requires an element with no
                // existing parent, as the freshly built export grid is.
                parentStackPanel.Children.Add(_licenseGrid);
                fixedPage.Children.Add(parentStackPanel);

                ((System.Windows.Markup.IAddChild)pageContent).AddChild(fixedPage);
                // One PageContent holding one FixedPage, so the whole list is placed on a single
                // scaled page.
                fixedDoc.Pages.Add(pageContent);
            }
            catch {; }
            // If any step throws, the document is returned as far as it got, possibly with no
            // pages.
            return fixedDoc;
        }

        /// <summary>
        /// Style index and system-menu bit used with the Win32 GetWindowLong and SetWindowLong
        /// calls below.
        /// </summary>
        const int GWL_STYLE = -16;
        const uint WS_SYSMENU = 0x00080000;

        [DllImport("user32.dll")]
        private static extern uint GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

        protected override void OnSourceInitialized(EventArgs e)
        {
            var hWnd = new WindowInteropHelper(this).Handle;
            // Clears only the system-menu bit and keeps every other style bit as it was.
            uint value = GetWindowLong(hWnd, GWL_STYLE) & ~WS_SYSMENU;
            SetWindowLong(hWnd, GWL_STYLE, value);
            base.OnSourceInitialized(e);
        }

        #endregion
    }
}
