/*
 * A WPF window that keeps the caller's list of Revit elements in a public field from construction
 * onward.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Windows;

namespace RalveDex.Revit.WPFStyles.DummyUi
{
    public partial class DummyDataGridWithOneColumn : Window
    {
        public List<Element> Items;

        public DummyDataGridWithOneColumn(List<Element> elements)
        {
            // The list is stored before InitializeComponent, so it is already set while the
            // window's markup loads.
            Items = elements;
            InitializeComponent();
        }
    }
}
