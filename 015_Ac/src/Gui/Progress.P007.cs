using System;
using System.Windows.Forms;

namespace Ac.Gui.Forms
{
    /// <summary>
    /// One progress window at a time, with a status line and a comment line.
    /// </summary>
    public static class Progress
    {
        private static Form _form;
        private static Label _status;
        private static Label _comment;

        public static bool IsShown => _form != null && _form.Visible;

        public static void Show(string status, bool topMost)
        {
            Hide();
            _status = new Label { Dock = DockStyle.Top, Text = status, AutoSize = false, Height = 30 };
            _comment = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 30 };
            _form = new Form { Width = 400, Height = 110, TopMost = topMost, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, ControlBox = false };
            _form.Controls.Add(_comment);
            _form.Controls.Add(_status);
            _form.Show();
            Application.DoEvents();
        }

        public static void Hide()
        {
            if (_form != null)
            {
                _form.Close();
                _form.Dispose();
                _form = null;
            }
        }

        public static void SetStatus(string status)
        {
            if (_status != null) _status.Text = status;
            Application.DoEvents();
        }

        public static void SetComment(string comment)
        {
            if (_comment != null) _comment.Text = comment;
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
