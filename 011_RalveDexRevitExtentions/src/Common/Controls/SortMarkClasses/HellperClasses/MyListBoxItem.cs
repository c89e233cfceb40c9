namespace RalveDex.Revit.Extentions.Common.Controls.SortMarkClasses.HellperClasses
{
    /// <summary>A list box entry showing a text and keeping the object it stands for.</summary>
    public partial class MyListBoxItem
    {
        public object Value { get; set; }
        public string Text { get; set; }

        public MyListBoxItem(object value, string text)
        {
            Value = value;
            Text = text;
        }

        public override string ToString() => Text;
    }
}
