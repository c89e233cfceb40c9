/*
 * Sets the caption of the shared progress window and shows exceptions in a plain error dialog.
 */
using System;
using System.Windows.Forms;

namespace Ac.Gui.Forms
{
    public static partial class Progress
    {
        /// <summary>The status line is the window's caption.</summary>
        public static void SetStatus(string status)
        {
            if (_form != null) _form.Text = status;
            // DoEvents pumps pending messages so the new caption paints while the caller's work
            // holds the UI thread.
            Application.DoEvents();
        }
    }

    public static class ExceptionHandler
    {
        public static void Show(Exception ex)
        {
            MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, ex.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
