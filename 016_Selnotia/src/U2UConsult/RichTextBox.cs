namespace Selnotia.U2UConsult.RichHtmlTextBlock.RichTextBox
{
    /// <summary>
    /// The maker's copy of a rich text box showing HTML text; the dock only constructs it, so its
    /// assembly is loaded before its screens are.
    /// </summary>
    public class RichTextBox : System.Windows.Controls.RichTextBox
    {
    }
}
